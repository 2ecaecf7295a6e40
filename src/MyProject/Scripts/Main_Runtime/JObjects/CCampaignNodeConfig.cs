/*
 * Describes a campaign node as an array of pieces. Each piece has an index, a starting point, a
 * recall point and spacing, and arrays of heroes, pets, allies and enemies.
 */
using System;

using UnityEngine;

public class CCampaignNodeConfig {
    PieceInfo[] mListPiece;

    public PieceInfo[] Pieces {
        get { return mListPiece; } set { mListPiece = value; }
    }

    /// <summary>
    /// Scans the pieces in order and each piece's enemies in order, and returns the first enemy
    /// whose Base.Index equals index. Pieces whose Enemies is null are skipped, and null is
    /// returned when nothing matches. Pieces must be set before calling.
    /// </summary>
    public CNodeCharacterInfo GetEnemyByIndex(ushort index) {
        for(int i = 0; i < mListPiece.Length; ++i) {
            CNodeCharacterInfo[] enemies = mListPiece[i].Enemies;

            if(enemies != null) {
                for(int j = 0; j < enemies.Length; ++j) {
                    if(enemies[j].Base.Index == index) {
                        return enemies[j];
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// A plain holder of values. Its arrays are stored as given and may be null.
    /// </summary>
    public class PieceInfo {
        int mIndex;
        int mStartingPoint;
        Vector3 mRecallPoint;
        float mRecallSpacing;
        CNodeCharacterInfo[] mListHero;

        CNodeCharacterInfo[] mListPet;

        CNodeCharacterInfo[] mListAlly;

        CNodeCharacterInfo[] mListEnemy;

        public int Index { get { return mIndex; } set { mIndex = value; } }

        public int StartingPoint { get { return mStartingPoint; } set { mStartingPoint = value; } }

        public Vector3 RecallPoint { get { return mRecallPoint; } set { mRecallPoint = value; } }
        
        public float RecallSpacing { get { return mRecallSpacing; } set { mRecallSpacing = value; } }

        public CNodeCharacterInfo[] Heroes { get { return mListHero; } set { mListHero = value; } }

        public CNodeCharacterInfo[] Pets { get { return mListPet; } set { mListPet = value; } }

        public CNodeCharacterInfo[] Allies { get { return mListAlly; } set { mListAlly = value; } }

        public CNodeCharacterInfo[] Enemies { get { return mListEnemy; } set { mListEnemy = value; } }
    }
}
