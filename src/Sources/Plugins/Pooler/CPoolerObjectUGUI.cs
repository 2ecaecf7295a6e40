/*
 * Pooled UI element that only performs the base initialization and does nothing per update.
 */
using UnityEngine;

public class CPoolerObjectUGUI : CPoolerObject {
    private void OnEnable(){

    }

    public override void Init(){
        base.Init();
    }

    public override void UpdatePoolerObject(){

    }

}
