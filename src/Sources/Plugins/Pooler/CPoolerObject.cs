/*
 * Base component for pooled objects: it holds the pool id and owner entity, and each Init gives it
 * a new UDID from a counter shared by all pooled objects. It also drives the subclass update hook:
 * every frame at time scale 1, and on the physics step at any other scale.
 */
using UnityEngine;

public class CPoolerObject : MonoBehaviour {
    public CEntity Entity;
    public string IDPooler;
    public CPoolerManager.PoolerType PoolerType;
    static public ushort s_InstanceCount = 0;
    public ushort UDID { get; private set; }
    public ushort LogicUDID { get; set; }

    public Camera camera;

    void Update(){
        if(Time.timeScale == 1){
            UpdatePoolerObject();
        }
    }

    void FixedUpdate(){
        if(Time.timeScale != 1){
            UpdatePoolerObject();
        }
    }

    public static ushort NextUDID {
        get { return s_InstanceCount = (ushort)((s_InstanceCount + 1)); }
    }

    public virtual void Init(){
        // The ushort counter wraps from 65535 back to 0.
        UDID = s_InstanceCount = (ushort)((s_InstanceCount + 1));

        if ( GameObject.Find("Main Camera") != null ) {
            camera = GameObject.Find("Main Camera").GetComponent<Camera>();
        }
    }

    public virtual void UpdatePoolerObject(){

    }

    public virtual void SetPosition(Vector3 pos){
        transform.position = pos;
    }

    public virtual void SetPosition2D(Vector3 pos){
        if ( camera != null ) {
            transform.position = camera.WorldToScreenPoint(pos);
        }
    }

    public void setUDID(ushort val){
        UDID = val;
    }
}
