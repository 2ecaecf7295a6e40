/*
 * Fills a single-product in-app purchase card, the same way as the other pack cards: Init reads
 * the price, wires the buy button, sets the time text and shows a cached or downloaded banner.
 * Reset restores the default look. SetIAPPanel must be called before Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.EventSystems;

public class CIAPPack_One : MonoBehaviour {

    public GameObject defaultImage;
    public Text time;
    public RawImage storeImage;
    public Text price;
    public CUGUIButton buy;

    public JStoreInfo storeInfo;

    private CIAPPanel iapPanel;

    public void SetIAPPanel(CIAPPanel iapPanel) {
        this.iapPanel = iapPanel;
    }

    /// <summary>
    /// If storeInfo or the product is missing, it returns early with the default image and no
    /// listener.
    /// </summary>
    public void Init(string _time, string _storeImageURL) {
        defaultImage.SetActive(true);
        if (storeInfo == null) {
            return;
        }
        Product product = CDataManager.Instance.GetProduct(storeInfo.ProductInfoID);
        if (product == null) {
            return;
        }

        price.text = product.metadata.localizedPriceString;
        buy.OnButtonClick.AddListener(OnClickBuy);

        // Null, empty or "null" leave the time blank; other values are parsed with DateTime.Parse.
        if (_time == null || _time == string.Empty || _time == "null") {
            time.text = string.Empty;
        } else {
            time.text = DateTime.Parse(_time).ToString();//本地时间
        }

        // Cached bytes are decoded directly; null starts the web download.
        byte[] imageBytes = iapPanel.LoadTextureToFile(_storeImageURL);
        if (imageBytes == null) {
            StartCoroutine(GetStoreImage(_storeImageURL));
        } else {
            defaultImage.SetActive(false);
            Texture2D image = new Texture2D(4, 4);
            image.LoadImage(imageBytes);
            storeImage.texture = image;
            
            storeImage.gameObject.SetActive(true);
            time.gameObject.SetActive(false);
            buy.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Removes buy listeners so repeated Init calls do not add duplicates, and destroys the banner
    /// texture.
    /// </summary>
    public void Reset() {
        time.text = string.Empty;
        price.text = string.Empty;
        buy.OnButtonClick.RemoveAllListeners();
        Destroy(storeImage.texture);

        storeImage.gameObject.SetActive(false);
        time.gameObject.SetActive(false);
        buy.gameObject.SetActive(false);
        defaultImage.SetActive(true);
    }

    void OnClickBuy(PointerEventData arg0) {
        if (storeInfo == null) {
            return;
        }

        // Shows loading, sets the static StoreInfo before BuyProductID, and records the VIP level
        // before purchase.
        CUGUIManager.Instance.ShowLoading();
        CIAPManager.StoreInfo = storeInfo;
        CIAPManager.Instance.BuyProductID(CDataManager.Instance.GetProductID(storeInfo.ProductInfoID));
        iapPanel.PreviousVIPLevel = JUserProfile.Instance.VIP._VIP;
    }

    /// <summary>
    /// A failed download still shows the buy button. A successful one swaps in the banner and
    /// caches it for the next Init.
    /// </summary>
    IEnumerator GetStoreImage(string _storeImageURL) {
        WWW www = new WWW(_storeImageURL);
        yield return www;

        if (!string.IsNullOrEmpty(www.error)) {
            buy.gameObject.SetActive(true);
            yield break;
        }

        defaultImage.SetActive(false);
        storeImage.texture = www.texture;

        storeImage.gameObject.SetActive(true);
        time.gameObject.SetActive(false);
        buy.gameObject.SetActive(true);

        iapPanel.SaveTextureToFile(www.texture, _storeImageURL);
    }
}
