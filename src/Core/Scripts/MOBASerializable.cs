/*
 * Serializable records for projectile and particle configuration, plus one computation:
 * ProjectileInfo.GetDuration picks a flight duration from the distance between two points. It does
 * this only when the extra dictionary has a "DurationFlex" entry; otherwise it returns the fixed
 * trajectoryDuration.
 */
using System;
using System.Collections.Generic;
using JCore;

using UnityEngine;
using MOBA;


[Serializable()]
public class ParticleProjectile
{
    public string id;
    public string name;
    public string prefab;
    public string particle;
}

[Serializable()]
public class EntityProjectile
{
    public string id;
    public string name;
    public int normal;
    public int skill1;
    public int skill2;
    public int ultimate;
}

[Serializable()]
public class ParticleInfo
{
    public int id;
    public string name;
    public string prefab;
    public float duration;
    public List<ParticleProfile> listprofile;
    public List<NextParticleInfo> listnextparticle;
}


[Serializable()]
public class NextParticleInfo
{
    public int id;
    public int idprofile;
    public bool delay;
}


[Serializable()]
public class ProjectileInfo
{
    public int id;
    public string particle;
    public string targetparticle;
    public EProjectileFlyType type;
    public int speed;
    public JAnimationPath.ETrajectoryType tranjectoryType;
    public float trajectoryHeight;
    public float trajectoryDuration;
    public string soundFX;
    public Dictionary<string, object> extra;

    public float GetDuration(Vector3 vFrom, Vector3 vTo)
    {
        // extra must be non-null before this call, because this lookup sits outside the try block.
        if (!extra.ContainsKey("DurationFlex"))
            return trajectoryDuration;

        try
        {
            // The entry must hold four underscore-separated floats in this order: max duration,
            // max distance, min duration, min distance. A missing part or an unparsable number
            // lands in the catch and falls back to trajectoryDuration.
            string[] arrData = extra["DurationFlex"].ToString().Split('_');
            float DurationMax = float.Parse(arrData[0]);
            float DistanceMax = float.Parse(arrData[1]);
            float DurationMin = float.Parse(arrData[2]);
            float DistanceMin = float.Parse(arrData[3]);

            float dis = Vector3.Distance(vFrom, vTo);
            if (dis >= DistanceMax)
                return DurationMax;
            if (dis <= DistanceMin)
                return DurationMin;
            // Linear interpolation between the two limits. For "2_10_1_2" at distance 6:
            // (6-2)*(2-1)/(10-2)+1 = 1.5.
            float result = ((dis - DistanceMin) * (DurationMax - DurationMin)) / (DistanceMax - DistanceMin) + DurationMin;

            return result;
        }
        catch (Exception)
        {
            return trajectoryDuration;
        }
    }
}

[Serializable()]
public class ParticleProfile
{
    public int id;
    public string name;

    public EDummyType dummy;
    public bool isfollow;
    public bool isrotate;
    public bool loop;
    public Vector3 offsetposition;
    public Vector3 offsetrotation;
    public string nextparticle;
}
