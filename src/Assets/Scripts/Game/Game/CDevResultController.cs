/*
 * Two scene helpers. One turns a skybox material's _Rotation value toward a target by a fixed step
 * each frame. The other shows ten child text labels one after another and hides older ones. The
 * skybox rotator starts itself in Start, but the storyline helper needs Init called before SetText
 * or SetLastText.
 */
using UnityEngine;
using MOBA;
using JCore;
using JNetworkLayer;
using UnityEngine.UI;

public class CHookSkybox : MonoBehaviour
{
    public Material mSkyboxMaterial = null;
    public Texture mLut;
    /// <summary>
    /// Degrees added or removed per frame; Update does not scale it by frame time, so the turn rate
    /// follows the frame rate.
    /// </summary>
    private float mSpeed;
    private float mCurRotation;
    private float mTarget;
    private bool mIsTargetRight;

    void Start()
    {
        Rotate(1, 0, 1f);
    }

    public void Rotate(int from, int to, float speed = 0.5f)
    {
        mCurRotation        = from;
        mTarget             = to;
        mSpeed              = speed;
        // Direction is fixed when a target is set. Update moves only while the value is still on
        // the start side of the target, so the last step can overshoot by up to mSpeed: from 0
        // toward 1 at 0.3 it ends at 1.2.
        mIsTargetRight      = (mTarget > mCurRotation);
    }

    public void Rotate(int to, float speed = 0.5f)
    {
        mTarget             = to;
        mSpeed              = speed;
        mIsTargetRight      = (mTarget > mCurRotation);
    }

    public void Stop()
    {
        // Making the target equal the current value fails both comparisons in Update, which halts
        // the turn.
        mTarget = mCurRotation;
    }

    void Update()
    {
        if (mSkyboxMaterial != null)
        {
            if (mIsTargetRight)
            {
                if (mCurRotation < mTarget)
                {
                    mCurRotation += mSpeed;
                    // The shader gets the truncated integer, so fractional progress shows only
                    // once it crosses a whole number.
                    mSkyboxMaterial.SetInt("_Rotation", (int)mCurRotation);
                }
            }
            else
            {
                if (mCurRotation > mTarget)
                {
                    mCurRotation -= mSpeed;
                    mSkyboxMaterial.SetInt("_Rotation", (int)mCurRotation);
                }
            }
        }
    }
}

public class CHookStoryline : MonoBehaviour
{
    private CUGUITextUtility[] mTextUtilities;
    private int mIndex;

    public void Init()
    {
        // Children named Text_0 to Text_9 must exist; each starts hidden.
        mTextUtilities = new CUGUITextUtility[10];
        for (int i = 0; i < mTextUtilities.Length; ++i)
        {
            mTextUtilities[i] = CGameUtility.FindObject(gameObject, "Text_" + i).GetComponent<CUGUITextUtility>();
            mTextUtilities[i].gameObject.SetActive(false);
        }
        mIndex = 0;
    }

    /// <summary>
    /// At most two labels stay visible. The fourth call (mIndex 3) hides Text_1 and shows Text_3,
    /// leaving Text_2 and Text_3. Calls after the tenth are ignored.
    /// </summary>
    public void SetText(string content, float seconds = 2f)
    {
        if (mIndex < mTextUtilities.Length)
        {
            if (mIndex >= 2)
            {
                mTextUtilities[mIndex - 2].gameObject.SetActive(false);
            }
            mTextUtilities[mIndex].gameObject.SetActive(true);
            mTextUtilities[mIndex].Text(content);
            mTextUtilities[mIndex].totalTimeAutoTyping = seconds;
            ++mIndex;
        }
    }

    /// <summary>
    /// Unlike SetText, this hides both earlier labels, so only the new one remains.
    /// </summary>
    public void SetLastText(string content, float seconds = 2f)
    {
        if (mIndex < mTextUtilities.Length)
        {
            if (mIndex >= 2)
            {
                mTextUtilities[mIndex - 1].gameObject.SetActive(false);
                mTextUtilities[mIndex - 2].gameObject.SetActive(false);
            }
            mTextUtilities[mIndex].gameObject.SetActive(true);
            mTextUtilities[mIndex].Text(content);
            mTextUtilities[mIndex].totalTimeAutoTyping = seconds;
            ++mIndex;
        }
    }
}
