/*
 * Drives one guild mission card. Init caches the title, description, progress bar and add button,
 * and wraps every child of the Rewards container as a reward slot. SetInfo stores the task, and
 * Refresh draws it. A null task hides the whole card. Progress is read from the player's guild
 * only for the current mission, and other missions show zero. Reward slots are filled in order,
 * guild points first, and are cut off at the number of slots available.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUGUIGuildMission : MonoBehaviour
{
    JGuildTaskInfo mTaskInfo = null;

    Text mTitle = null;
    Text mDescription = null;
    Text mQuantity = null;
    Image mIcon = null;
    Image mFill = null;
    CUGUIButton mAdd = null;
    Reward[] mRewards;

    /// <summary>
    /// Wraps one reward slot. Show and Hide toggle the slot object, which is the parent of its
    /// image.
    /// </summary>
    public class Reward {
        Text mValue = null;
        Image mAvatar = null;

        public Reward(GameObject obj) {
            mValue = CGameUtility.FindObjectChild(obj, "Value").GetComponent<Text>();
            mAvatar = CGameUtility.FindObjectChild(obj, "Image").GetComponent<Image>();
        }

        public void Refresh(string type, int value) {
            // The reward type key is mapped through the general avatar table to pick the icon
            // sprite.
            mAvatar.sprite = CUGUIAssetManager.LoadAvatar(CDataManager.Instance.GeneralInfo.Avatar.Map(type));
            mValue.text = value.ToString();
        }

        public void Show() {
            mAvatar.transform.parent.gameObject.SetActive(true);
        }

        public void Hide() {
            mAvatar.transform.parent.gameObject.SetActive(false);
        }
    }

    public CUGUIButton Add {
        get { return mAdd; }
    }

    public Image TypeIcon {
        get { return mIcon; }
    }

    public void Init()
    {
        // If any field of a group is still null, the whole group is looked up again.
        if (mTitle == null || mIcon == null) {
            var top = CGameUtility.FindObjectChild(gameObject, "Top");
            mTitle = CGameUtility.FindObject(top, "Text").GetComponent<Text>();
            mIcon = CGameUtility.FindObjectChild(top, "Icon").GetComponent<Image>();
        }

        if (mDescription == null || mFill == null || mAdd == null || mRewards == null) {
            var bot = CGameUtility.FindObjectChild(gameObject, "Bot");
            mDescription = CGameUtility.FindObjectChild(bot, "Description").GetComponent<Text>();
            mQuantity = CGameUtility.FindObject(bot, "Point").GetComponent<Text>();
            mFill = CGameUtility.FindObject(bot, "Fill").GetComponent<Image>();
            mAdd = CGameUtility.FindObject(bot, "Add").GetComponent<CUGUIButton>();

            var rewards = CGameUtility.FindObjectChild(bot, "Rewards");
            // There is one Reward wrapper per child of Rewards, so the slot count follows the
            // layout.
            mRewards = new Reward [rewards.transform.childCount];

            for (int i = 0; i < rewards.transform.childCount; i++) {
                mRewards[i] = new Reward(rewards.transform.GetChild(i).gameObject);
            }
        }   
    }

    public void SetInfo(JGuildTaskInfo taskInfo) {
        mTaskInfo = taskInfo;
    }

    public void Refresh(bool isCurMission) {
        if (mTaskInfo != null) {
            gameObject.SetActive(true);

            mTitle.text = CLanguageManager.LoadKey(mTaskInfo.Title);
            mDescription.text = CLanguageManager.LoadKey(mTaskInfo.Description);
            if (isCurMission) {
                mQuantity.text = JUserProfile.Instance.Guild.CurrentMissionProgress + "/" + mTaskInfo.Turn;
                // The bar fills by the ratio of progress to Turn. For example, progress 3 with
                // Turn 10 gives 0.3.
                mFill.fillAmount = (float)JUserProfile.Instance.Guild.CurrentMissionProgress / (float)mTaskInfo.Turn;
            }
            else {
                mQuantity.text = "0/" + mTaskInfo.Turn;
                mFill.fillAmount = 0f;
            }

            // An reward
            for (int i = 0; i < mRewards.Length; i++) {
                mRewards[i].Hide();
            }

            // Cap nhat qua
            int realRewardCount = mTaskInfo.Reward.Count + (mTaskInfo.GuildPoint > 0 ? 1 : 0);
            // Example: 3 reward entries plus guild points make 4, but with only 3 slots the count
            // is clamped to 3.
            if (realRewardCount > mRewards.Length) {
                realRewardCount = mRewards.Length;
            }

            int index = 0;

            // Lượng guildpoint nhận được
            if (mTaskInfo.GuildPoint > 0) {
                // Guild points, when present, always take the first slot.
                mRewards[index].Show();
                mRewards[index].Refresh("GuildPoint", mTaskInfo.GuildPoint);
                index++;
            }

            // Entries past the clamped count are skipped, so the last reward entries are dropped
            // first.
            foreach (var kp in mTaskInfo.Reward) {
                if (index < realRewardCount) {
                    mRewards[index].Show();
                    // The value is turned into text and parsed back, so it must print as a plain
                    // integer or int.Parse throws.
                    mRewards[index].Refresh(kp.Key, int.Parse(kp.Value.ToString()));
                    index++;
                }
            }
        }
        else {
            gameObject.SetActive(false);
        }
    }
}
