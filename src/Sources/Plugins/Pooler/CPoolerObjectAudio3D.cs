/*
 * Pooled 3D sound that follows an optional transform and returns itself to the pool once its
 * AudioSource has stopped with playback time back at zero.
 */
using UnityEngine;

public class CPoolerObjectAudio3D : CPoolerObject {
    public AudioSource AudioSourcePooler;
    public Transform TransformFollow;

    public override void Init()
    {
        base.Init();
        AudioSourcePooler = gameObject.GetComponent<AudioSource>();
    }

    public override void UpdatePoolerObject ()
    {
        // A paused source keeps a nonzero time, so it is not returned.
        if(!AudioSourcePooler.isPlaying && AudioSourcePooler.time == 0)
        {
            CPoolerManager.Instance.ReturnAudio3D(gameObject);
        }

        SetPositionFollowAudio3D();
    }

    public void SetPositionFollowAudio3D()
    {
        if (TransformFollow == null) {
            return;
        }

        transform.position = TransformFollow.position;
    }
}
