/*
 * Fills an in-app purchase card that offers three products, each with its own price text, buy
 * button and store info. Init needs all three store infos and products: if any is missing it
 * returns before setting prices or listeners. It then formats the time and shows a cached banner
 * or starts a download. Reset clears prices, listeners and the banner, and SetIAPPanel must come
 * before Init for the cache calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.EventSystems;

public class CIAPPack_BigThree : MonoBehaviour {

    public GameObject defaultImage;
    public Text time;
    public RawImage storeImage;
    public Text price_0, price_1, price_2;
    public CUGUIButton buy_0, buy_1, buy_2;

    public JStoreInfo storeInfo_0, storeInfo_1, storeInfo_2;

    private CIAPPanel iapPanel;

    public void SetIAPPanel(CIAPPanel iapPanel) {
        this.iapPanel = iapPanel;
    }

    /// <summary>
    /// The default image stays on until a banner is shown.
    /// </summary>
    public void Init(string _time, string _storeImageURL) {
        defaultImage.SetActive(true);

        // All three must be assigned; one missing leaves the whole card without prices or
        // listeners.
        if (storeInfo_0 == null || storeInfo_1 == null || storeInfo_2 == null) {
            return;
        }
        Product product_0 = CDataManager.Instance.GetProduct(storeInfo_0.ProductInfoID);
        Product product_1 = CDataManager.Instance.GetProduct(storeInfo_1.ProductInfoID);
        Product product_2 = CDataManager.Instance.GetProduct(storeInfo_2.ProductInfoID);
        if (product_0 == null || product_1 == null || product_2 == null) {
            return;
        }

        price_0.text = product_0.metadata.localizedPriceString;
        price_1.text = product_1.metadata.localizedPriceString;
        price_2.text = product_2.metadata.localizedPriceString;
        buy_0.OnButtonClick.AddListener(OnClickBuy_0);
        buy_1.OnButtonClick.AddListener(OnClickBuy_1);
        buy_2.OnButtonClick.AddListener(OnClickBuy_2);

        // Null, empty or the literal "null" clear the time label; other text is parsed with
        // DateTime.Parse.
        if (_time == null || _time == string.Empty || _time == "null") {
            time.text = string.Empty;
        } else {
            time.text = DateTime.Parse(_time).ToString();//本地时间
        }

        // A cached banner is shown at once; null bytes start the download coroutine.
        byte[] imageBytes = iapPanel.LoadTextureToFile(_storeImageURL);
        if(imageBytes == null) {
            StartCoroutine(GetStoreImage(_storeImageURL));
        }else {
            defaultImage.SetActive(false);
            // LoadImage replaces the 4x4 starting size with the decoded image's size.
            Texture2D image = new Texture2D(4, 4);
            image.LoadImage(imageBytes);
            storeImage.texture = image;

            storeImage.gameObject.SetActive(true);
            time.gameObject.SetActive(false);
            buy_0.gameObject.SetActive(true);
            buy_1.gameObject.SetActive(true);
            buy_2.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Clears all three listener sets so a later Init does not stack handlers, then destroys the
    /// banner texture and hides all three buttons.
    /// </summary>
    public void Reset() {
        time.text = string.Empty;
        price_0.text = string.Empty;
        price_1.text = string.Empty;
        price_2.text = string.Empty;
        buy_0.OnButtonClick.RemoveAllListeners();
        buy_1.OnButtonClick.RemoveAllListeners();
        buy_2.OnButtonClick.RemoveAllListeners();
        Destroy(storeImage.texture);

        storeImage.gameObject.SetActive(false);
        time.gameObject.SetActive(false);
        buy_0.gameObject.SetActive(false);
        buy_1.gameObject.SetActive(false);
        buy_2.gameObject.SetActive(false);
        defaultImage.SetActive(true);
    }

    /// <summary>
    /// The three buy handlers differ only in which store info they use. Each sets the static
    /// StoreInfo before BuyProductID and saves the VIP level for later comparison.
    /// </summary>
    void OnClickBuy_0(PointerEventData arg0) {
        if(storeInfo_0 == null) {
            return;
        }

        CUGUIManager.Instance.ShowLoading();
        CIAPManager.StoreInfo = storeInfo_0;
        CIAPManager.Instance.BuyProductID(CDataManager.Instance.GetProductID(storeInfo_0.ProductInfoID));
        iapPanel.PreviousVIPLevel = JUserProfile.Instance.VIP._VIP;
    }

    /// <summary>
    /// Buys product 1 the same way.
    /// </summary>
    void OnClickBuy_1(PointerEventData arg0) {
        if (storeInfo_1 == null) {
            return;
        }

        CUGUIManager.Instance.ShowLoading();
        CIAPManager.StoreInfo = storeInfo_1;
        CIAPManager.Instance.BuyProductID(CDataManager.Instance.GetProductID(storeInfo_1.ProductInfoID));
        iapPanel.PreviousVIPLevel = JUserProfile.Instance.VIP._VIP;
    }

    /// <summary>
    /// Buys product 2 the same way.
    /// </summary>
    void OnClickBuy_2(PointerEventData arg0) {
        if (storeInfo_2 == null) {
            return;
        }

        CUGUIManager.Instance.ShowLoading();
        CIAPManager.StoreInfo = storeInfo_2;
        CIAPManager.Instance.BuyProductID(CDataManager.Instance.GetProductID(storeInfo_2.ProductInfoID));
        iapPanel.PreviousVIPLevel = JUserProfile.Instance.VIP._VIP;
    }

    /// <summary>
    /// On a download error all three buttons still appear over the default image; on success the
    /// texture is saved through the panel for later runs.
    /// </summary>
    IEnumerator GetStoreImage(string _storeImageURL) {
        WWW www = new WWW(_storeImageURL);
        yield return www;

        if (!string.IsNullOrEmpty(www.error)) {
            buy_0.gameObject.SetActive(true);
            buy_1.gameObject.SetActive(true);
            buy_2.gameObject.SetActive(true);
            yield break;
        }

        defaultImage.SetActive(false);
        storeImage.texture = www.texture;

        storeImage.gameObject.SetActive(true);
        time.gameObject.SetActive(false);
        buy_0.gameObject.SetActive(true);
        buy_1.gameObject.SetActive(true);
        buy_2.gameObject.SetActive(true);

        iapPanel.SaveTextureToFile(www.texture, _storeImageURL);
    }
}
