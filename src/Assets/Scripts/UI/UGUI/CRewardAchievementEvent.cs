/*
 * Holds references to a reward rank label and to reward texts and images.
 */
using UnityEngine;
using UnityEngine.UI;

public class CRewardAchievementEvent : MonoBehaviour 
{
    public Text RewardRankLabel;
    public Text[] RewardText;
    public Image[] RewardImage;
}
