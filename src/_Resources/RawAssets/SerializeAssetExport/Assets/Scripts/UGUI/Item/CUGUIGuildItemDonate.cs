/*
 * Shows one inventory item as a donation slot that the player taps to pick units of it one at a
 * time. SetData binds an item and resets the picked count. Select moves one unit from the
 * remaining stock to the picked count and updates the shown amount. Init must have found the child
 * widgets before SetData or Select uses them.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUGUIGuildItemDonate : MonoBehaviour 
{
	private JItem mData;

	private GameObject mSelected;
	private Image mAvatar;
	private Text mQuantity;
	private CUGUIButton mButton;

	// Using for selected action
	private int mSelectedQuantity;

	public JItem Data {get{return mData;}}
	public CUGUIButton Button {get{return mButton;}}
	public int Quantity {get{return mData.Quantity;}}
	/// <summary>
	/// Units not yet picked. For example, 5 in stock with 2 picked gives 3.
	/// </summary>
	public int ExistedQuantity {get{return mData.Quantity - mSelectedQuantity;}}
	public int SelectedQuantity {get{return mSelectedQuantity;}}

	public void Init()
	{
		if(mSelected == null || mAvatar == null || mQuantity == null)
		{
			mSelected = CGameUtility.FindObjectChild(gameObject, "Selected");
			mAvatar = CGameUtility.FindObjectChild(gameObject, "Img").GetComponent<Image>();
			
			mQuantity = CGameUtility.FindObjectChild(gameObject, "Amount").GetComponent<Text>();
		}

		// Attact button
		if(mButton == null)
		{
			// Reuses a button already on the object, and adds one only when none exists.
			mButton = gameObject.GetComponent<CUGUIButton>();
			if(mButton == null)
			{
				mButton = gameObject.AddComponent<CUGUIButton>();
			}
		}
	}

	public void SetData(JItem data)
	{
		mData = data;
		mSelectedQuantity = 0;

		if(mData != null)
		{
			mAvatar.sprite = CUGUIAssetManager.LoadAvatar(mData.Info.AvatarID);
			mQuantity.text = (mData.Quantity - mSelectedQuantity).ToString();
			mSelected.SetActive(false);
		}
	}

	public bool Select()
	{
		// Returns false and changes nothing when no item is bound or every unit is already picked.
		if(mData != null && ExistedQuantity > 0)
		{
			// Update data
			mSelectedQuantity++;

			//Update UI
			mQuantity.text = ExistedQuantity.ToString();
			// Only the first pick switches the selected marker on; later picks just lower the
			// shown amount.
			if(mSelectedQuantity == 1)
			{
				mSelected.SetActive(true);
			}
			return true;
		}
		return false;
	}
}
