/*
 * Keeps one pool per string id and hands out pooled GameObjects for particles, UI elements, 3D
 * audio and line renderers. Every Use* method goes through Use, which creates the pooler for an id
 * on first request and takes an object out deactivated. The caller then sets fields and calls
 * Init, and only after that calls SetActive(true), so OnEnable handlers on the components see the
 * new settings. Most particle spawns, the particle returns, line-renderer returns and one text
 * overload also report to the replay manager with the object's UDID. The Preload* methods warm
 * pools in batches by taking objects out and returning them, driven by a start index and a batch
 * size.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using JCore;

public class CPoolerManager : MonoBehaviour {
    /// <summary>
    /// Created lazily by Instance, and also overwritten by Awake, so a manager already placed in a
    /// scene becomes the instance when it wakes.
    /// </summary>
    private static CPoolerManager m_pInstance = null;
    private static object m_pSingletonLock = new object();
    public static CPoolerManager Instance{
        get{
            // The lock makes the null check and the creation one step, so racing readers get the
            // same component; AddComponent runs Awake at once, which assigns that same reference.
            lock(m_pSingletonLock){
                if(m_pInstance == null){
                    GameObject main = new GameObject{name = "PoolerManager"};
                    m_pInstance = main.AddComponent <CPoolerManager>();
                }

                return m_pInstance;
            }
        }
    }

    /// <summary>
    /// Only clears the static reference; the next Instance read builds a new GameObject with a
    /// fresh manager and empty pools.
    /// </summary>
    public static void DestroyInstance()
    {
        m_pInstance = null;
    }

    /// <summary>
    /// Selects which CPooler subclass Use builds for an id the first time that id is requested.
    /// </summary>
    public enum PoolerType : int
    {
        PARTICLE,
        UGUI,
        AUDIO3D,
        LINERENDERER,
    }

    /// <summary>
    /// Pools keyed by the id passed to Use; this class only adds entries and never removes them.
    /// </summary>
    private Dictionary<string, CPooler> m_Pooler;

    public System.IO.StreamWriter writer;
    private bool isClose = false;
    /// <summary>
    /// Copied into every text object by both UseUGUI_Text overloads.
    /// </summary>
    public bool isShowText = true;

    public void Awake()
    {
        m_pInstance = this;
        // Each manager starts with no pools; Use builds them on demand.
        Pooler = new Dictionary<string, CPooler>();
    }
    
    /// <summary>
    /// POOLER
    /// </summary>
    /// <returns>The pooler.</returns>
    public Dictionary<string, CPooler> Pooler
    {
        get { return this.m_Pooler; }
        set { this.m_Pooler = value; }
    }
    
    /// <summary>
    /// poolerType is consulted only when idPooler has no pool yet; later calls with the same id
    /// reuse the existing pooler whatever type they pass, e.g. Use("12", UGUI) after Use("12",
    /// PARTICLE) still draws from the particle pooler.
    /// </summary>
    public GameObject Use(string idPooler, PoolerType poolerType)
    {
        if (Pooler.ContainsKey(idPooler))
        {
            GameObject pooled = Pooler[idPooler].Use();
            // Deactivated before it is handed out so callers can set fields and call Init first;
            // their later SetActive(true) then fires OnEnable with those values, which
            // CPoolerObjectParticle.OnEnable reads.
            pooled.SetActive(false);
            return pooled;
        }

        CPooler pooler;
        switch (poolerType) {
            case PoolerType.PARTICLE:
                pooler = new CPoolerParticle(idPooler);
                break;
            case PoolerType.UGUI:
                pooler = new CPoolerUGUI(idPooler);
                break;
            case PoolerType.AUDIO3D:
                pooler = new CPoolerAudio3D(idPooler);
                break;
            case PoolerType.LINERENDERER:
                pooler = new CPoolerLineRenderer(idPooler);
                break;
            // Reached only for a PoolerType value outside the four named ones, e.g. one cast from
            // an int.
            default:
                pooler = new CPooler(idPooler);
                break;
        }

        Pooler.Add(idPooler, pooler);

        // Calls itself once more; the id is now in the dictionary, so the first branch takes the
        // object out.
        return Use(idPooler, poolerType);
    }

    /// <summary>
    /// Objects without a CPoolerObject, and objects whose IDPooler has no pool in this manager, are
    /// ignored silently.
    /// </summary>
    public void Return(GameObject go)
    {
        if(go == null || go.GetComponent<CPoolerObject>() == null)
        {
            return;
        }

        string idPooler = go.GetComponent<CPoolerObject>().IDPooler;
        if (Pooler.ContainsKey(idPooler))
        {
            Pooler[idPooler].Return(go);
        }
    }

    #region PARTICLE
    /// <summary>
    /// The id must be a numeric string because it is also parsed as the particle's int id;
    /// int.Parse throws FormatException otherwise, so "12" works but "fx12" throws. This overload
    /// follows trans and records nothing for replay.
    /// </summary>
    public GameObject UseParticle(Transform trans, string id, int idProfile = 0)
    {
        GameObject go = Use(id, PoolerType.PARTICLE);
        CPoolerObjectParticle particle = go.GetComponent<CPoolerObjectParticle>();
        particle.ParticleInfo = JParticleUtility.GetParticleByID(int.Parse(id), idProfile);
        particle.Init();
        // Must come after Init, because Init resets the follow transform to null; the reverse
        // order would lose trans.
        particle.SetFollowTransform(trans);
        particle.SetPositionFollowParticle();

        go.SetActive(true);

        return go;
    }

    public GameObject UseParticle(CEntity entity, string id, int idProfile = 0)
    {
        GameObject go = Use(id, PoolerType.PARTICLE);
        CPoolerObjectParticle particle = go.GetComponent<CPoolerObjectParticle>();
        particle.ParticleInfo = JParticleUtility.GetParticleByID(int.Parse(id), idProfile);
        // Set before Init so Init can find the entity's CDummyMapping and attach to the dummy
        // named in the particle's first profile.
        particle.Entity = entity;
        particle.Init();
        particle.SetPositionFollowParticle();

        go.SetActive(true);
        // Sent after Init, since Init assigns the UDID passed here; the particle return methods
        // send the same UDID.
        CReplayManager.Instance.OnSpawnParticles(entity, id, idProfile, particle.UDID);

        return go;
    }

    /// <summary>
    /// skipReplayRecord lets preloading spawn warm-up copies without replay events.
    /// </summary>
    public GameObject UseParticle(Vector3 pos, string idParticle, int idProfile, bool skipReplayRecord = false)
    {
        GameObject go = Use(idParticle, PoolerType.PARTICLE);
        CPoolerObjectParticle particle = go.GetComponent<CPoolerObjectParticle>();
        particle.ParticleInfo = JParticleUtility.GetParticleByID(int.Parse(idParticle), idProfile);
        particle.Init();
        particle.SetPosition(pos);

        go.SetActive(true);
        if (!skipReplayRecord) {
            CReplayManager.Instance.OnSpawnParticles(pos, idParticle, idProfile, particle.UDID);
        }

        return go;
    }

    /// <summary>
    /// Linear scan of the objects currently taken out of the pooler for id; returns the first whose
    /// UDID matches, or null when the id has no pool or nothing matches. UDIDs are ushort and wrap
    /// after 65535, so matching is by value only.
    /// </summary>
    public GameObject FindParticleByUDID(ushort udid, string id){
        if(!Pooler.ContainsKey(id)){
            return null;
        }

        List<GameObject> objectParticles = Pooler[id].PoolerOccupied;
        for(int i = 0 ; i < objectParticles.Count ; i++){
            CPoolerObjectParticle particle = objectParticles[i].GetComponent<CPoolerObjectParticle>();
            if(particle == null){
                continue;
            }

            if(particle.UDID == udid){
                return particle.gameObject;
            }
        }

        return null;
    }

    /// <summary>
    /// Does not put the object back in the pool: StopParticle starts a countdown of the particle's
    /// duration, and CPoolerObjectParticle.UpdatePoolerObject returns the object when that runs
    /// out.
    /// </summary>
    public void ReturnParticle(GameObject go)
    {
        if(go != null)
        {
            CPoolerObjectParticle particle = go.GetComponent<CPoolerObjectParticle>();
            particle.StopParticle();
            particle.countParticle = 0;
            CReplayManager.Instance.OnParticleUnspawn((byte)ParticleUnspawnArgument.ReturnFromTarget, particle.UDID, particle.ParticleInfo.id);
        }
    }

    /// <summary>
    /// Like ReturnParticle, but the systems are stopped and hidden at once; the object still goes
    /// back to the pool only when the duration countdown ends.
    /// </summary>
    public void ReturnParticleImmediate(GameObject go)
    {
        if(go != null)
        {
            CPoolerObjectParticle particle = go.GetComponent<CPoolerObjectParticle>();
            particle.StopParticleImmediate();
            particle.countParticle = 0;
            CReplayManager.Instance.OnParticleUnspawn((byte)ParticleUnspawnArgument.ReturnFromTargetImmediate, particle.UDID, particle.ParticleInfo.id);
        }
    }

    /// <summary>
    /// Decrements the use count and stops the particle only at zero or below. The counter event is
    /// recorded on every call: with count 2 the call leaves 1 and records one event; with count 1
    /// it reaches 0, ReturnParticle records its own event and this one follows, two in total.
    /// </summary>
    public void ReturnParticleByCount(GameObject go)
    {
        if(go != null)
        {
            CPoolerObjectParticle particle = go.GetComponent<CPoolerObjectParticle>();
            particle.RemoveCount();
            if(particle.GetCount() <= 0){
                ReturnParticle(go);
            }
            CReplayManager.Instance.OnParticleUnspawn((byte)ParticleUnspawnArgument.ReturnFromCounter, particle.UDID, particle.ParticleInfo.id);
        }
    }

    /// <summary>
    /// Stops the particle and hands it to the pool at once instead of waiting for the countdown;
    /// the replay event is sent after Return, reading the UDID still held on the component.
    /// </summary>
    public void ReturnParticleInstance(GameObject go)
    {
        if(go != null)
        {
            CPoolerObjectParticle particle = go.GetComponent<CPoolerObjectParticle>();
            particle.StopParticle();
            particle.countParticle = 0;
            Return(go);
            CReplayManager.Instance.OnParticleUnspawn((byte)ParticleUnspawnArgument.ReturnToPool, particle.UDID, particle.ParticleInfo.id);
        }
    }
    #endregion

    #region UGUI
    /// <summary>
    /// Only Init and activation; the position is not set, so the object keeps its current transform
    /// position.
    /// </summary>
    public GameObject UseUGUI(string id)
    {
        GameObject go = Use(id, PoolerType.UGUI);
        CPoolerObjectUGUI pooler = go.GetComponent<CPoolerObjectUGUI>();
        pooler.Init();

        go.SetActive(true);

        return go;
    }

    public GameObject UseUGUI(Vector3 pos, string id)
    {
        GameObject go = Use(id, PoolerType.UGUI);
        CPoolerObjectUGUI pooler = go.GetComponent<CPoolerObjectUGUI>();
        pooler.Init();
        pooler.SetPosition(pos);

        go.SetActive(true);

        return go;
    }

    /// <summary>
    /// Used by PreloadTexts: takes a text object and positions it without setting its value, color,
    /// size, anim or font.
    /// </summary>
    public GameObject LoadUGUI_Text(Vector3 pos, string id)
    {
        GameObject go = Use(id, PoolerType.UGUI);
        CPoolerObjectUGUI_Text pooler = go.GetComponent<CPoolerObjectUGUI_Text>();
        pooler.Init();
        pooler.SetPosition(pos);

        go.SetActive(true);

        return go;
    }

    public GameObject UseUGUI_Text(CCharacter character, string id, string value, Color color, int size = 50, string anim = "TextUp", string font = "ARIAL SDF")
    {
        // Recorded before anything else, using the character's UDID; the position overload below
        // records nothing.
        CReplayManager.Instance.OnSpawnText(character.UDID, id, value, color, size, anim, font);

        GameObject go = Use(id, PoolerType.UGUI);
        CPoolerObjectUGUI_Text pooler = go.GetComponent<CPoolerObjectUGUI_Text>();
        pooler.Value = value;
        pooler.Color = color;
        pooler.Size = size;
        pooler.Anim = anim;
        pooler.Font = font;
        pooler.Entity = character;
        // Entity is set and TargetPosition zeroed here, the reverse of the position overload,
        // which clears Entity and sets TargetPosition.
        pooler.TargetPosition = Vector3.zero;
        pooler.isShowText = isShowText;
        pooler.LoadFont();
        pooler.Init();

        go.SetActive(true);

        // Called only after SetActive(true), once LoadFont and Init have run.
        pooler.PlayAnim();

        return go;
    }

    /// <summary>
    /// Records nothing for replay, and its default font differs from the character overload's.
    /// </summary>
    public GameObject UseUGUI_Text(Vector3 position, string id, string value, Color color, int size = 50, string anim = "TextUp", string font = "JE Moba Bold"){
        GameObject go = Use(id, PoolerType.UGUI);
        CPoolerObjectUGUI_Text pooler = go.GetComponent<CPoolerObjectUGUI_Text>();
        pooler.Value = value;
        pooler.Color = color;
        pooler.Size = size;
        pooler.Anim = anim;
        pooler.Font = font;
        pooler.Entity = null;
        pooler.TargetPosition = position;
        pooler.isShowText = isShowText;
        pooler.LoadFont();
        pooler.Init();

        go.SetActive(true);

        pooler.PlayAnim();

        return go;
    }

    public GameObject UseUGUI_SliderChase(CCharacter character, string id)
    {
        GameObject go = Use(id, PoolerType.UGUI);
        CPoolerObjectUGUI_SliderChase pooler = go.GetComponent<CPoolerObjectUGUI_SliderChase>();
        pooler.Entity = character;
        pooler.Init();

        go.SetActive(true);

        return go;
    }

    public GameObject UseUGUI_FilledChase(CCharacter character, string id)
    {
        GameObject go = Use(id, PoolerType.UGUI);
        CPoolerObjectUGUI_FilledChase pooler = go.GetComponent<CPoolerObjectUGUI_FilledChase>();
        // The character keeps a reference to this bar in FilledChase.
        character.FilledChase = pooler;
        pooler.Entity = character;
        pooler.Init();

        go.SetActive(true);

        return go;
    }

    public void ReturnUGUI(GameObject go)
    {
        if(go != null)
        {
            Return(go);
        }
    }
    #endregion

    #region AUDIO3D
    public GameObject UseAudio3D(Vector3 pos, string id)
    {
        GameObject go = Use(id, PoolerType.AUDIO3D);
        CPoolerObjectAudio3D pooler = go.GetComponent<CPoolerObjectAudio3D>();
        pooler.Init();
        pooler.SetPosition(pos);

        go.SetActive(true);

        return go;
    }

    public GameObject UseAudio3D(Transform trans, string id)
    {
        GameObject go = Use(id, PoolerType.AUDIO3D);
        CPoolerObjectAudio3D pooler = go.GetComponent<CPoolerObjectAudio3D>();
        // Set before Init; CPoolerObjectAudio3D.UpdatePoolerObject copies this transform's
        // position on every update.
        pooler.TransformFollow = trans;
        pooler.Init();
        pooler.SetPosition(trans.position);

        go.SetActive(true);

        return go;
    }

    public void ReturnAudio3D(GameObject go)
    {
        if(go != null)
        {
            Return(go);
        }
    }
    #endregion

    #region LINERENDERER
    /// <summary>
    /// Create custom line renderer without start or end transform.
    /// </summary>
    /// <param name="id">Identifier.</param>
    public GameObject LoadLineRenderer(string id, float time = 0f)
    {
        GameObject go = Use(id, PoolerType.LINERENDERER);
        CPoolerObjectLineRenderer pooler = go.GetComponent<CPoolerObjectLineRenderer>();
        pooler.startTransform = null;
        pooler.endTransform = null;
        // Style None makes CPoolerObjectLineRenderer.Init skip SetStyleLine, and time 0 leaves the
        // renderer's own timeCountdown unchanged. PreloadLineRenderers takes its objects through
        // this method.
        pooler.styleLine = CCustomLineRenderer.StyleLine.None;
        pooler.time = time;
        pooler.Init();
        pooler.SetPosition(Vector3.zero);

        go.SetActive(true);

        return go;
    }

    /// <summary>
    /// Create custom line renderer. 
    ///     transformStart -> transformEnd
    /// </summary>
    /// <param name="start">Start.</param>
    /// <param name="end">End.</param>
    /// <param name="id">Identifier.</param>
    public GameObject UseLineRenderer(Transform start, Transform end, string id, float time = 0f)
    {
        GameObject go = Use(id, PoolerType.LINERENDERER);
        CPoolerObjectLineRenderer pooler = go.GetComponent<CPoolerObjectLineRenderer>();
        pooler.startTransform = start;
        pooler.endTransform = end;
        pooler.styleLine = CCustomLineRenderer.StyleLine.TransTrans;
        pooler.time = time;
        pooler.Init();
        pooler.SetPosition(start.position);

        go.SetActive(true);

        return go;
    }

    /// <summary>
    /// Create custom line renderer. 
    ///     transformStart -> transformEnd
    /// </summary>
    /// <param name="start">Start.</param>
    /// <param name="end">End.</param>
    /// <param name="id">Identifier.</param>
    public GameObject UseLineRenderer(Transform start, Transform end, List<Vector3> nodeList, string id, float time = 0f)
    {
        GameObject go = Use(id, PoolerType.LINERENDERER);
        CPoolerObjectLineRenderer pooler = go.GetComponent<CPoolerObjectLineRenderer>();
        pooler.startTransform = start;
        pooler.endTransform = end;
        pooler.styleLine = CCustomLineRenderer.StyleLine.TransTrans;
        pooler.time = time;
        // The list is not copied: CPoolerObjectLineRenderer.Init passes the same reference on, so
        // the caller's list and the renderer's nodeList are one object.
        pooler.nodeList = nodeList;
        pooler.Init();
        pooler.SetPosition(start.position);

        go.SetActive(true);

        return go;
    }

    /// <summary>
    /// Create custom line renderer. 
    ///     transformStart -> endPosition
    /// </summary>
    /// <param name="start">Start.</param>
    /// <param name="endPos">End.</param>
    /// <param name="id">Identifier.</param>
    public GameObject UseLineRenderer(Transform start, Vector3 endPos, string id, float time = 0f)
    {
        GameObject go = Use(id, PoolerType.LINERENDERER);
        CPoolerObjectLineRenderer pooler = go.GetComponent<CPoolerObjectLineRenderer>();
        pooler.startTransform = start;
        pooler.endPosition = endPos;
        // TransPos: the start follows a transform and the end is the fixed endPos.
        pooler.styleLine = CCustomLineRenderer.StyleLine.TransPos;
        pooler.time = time;
        pooler.Init();
        pooler.SetPosition(start.position);

        go.SetActive(true);

        return go;
    }

    /// <summary>
    /// Create custom line renderer without setting a line style.
    ///     transformStart -> transformEnd
    /// </summary>
    /// <param name="start">Start.</param>
    /// <param name="end">End.</param>
    /// <param name="id">Identifier.</param>
    public GameObject UseFreeLineRenderer(Transform start, Transform end, string id, float time = 0f)
    {
        GameObject go = Use(id, PoolerType.LINERENDERER);
        CPoolerObjectLineRenderer pooler = go.GetComponent<CPoolerObjectLineRenderer>();
        pooler.startTransform = start;
        pooler.endTransform = end;
        // styleLine is not assigned, so Init reapplies whatever style the pooled object last held,
        // or skips styling if that is None.
        pooler.time = time;
        pooler.Init();
        pooler.SetPosition(start.position);

        go.SetActive(true);

        return go;
    }

    /// <summary>
    /// Returns the line renderer.
    /// </summary>
    /// <param name="go">Go.</param>
    public void ReturnLineRenderer(GameObject go)
    {
        if(go != null)
        {
            CPoolerObjectLineRenderer pooler = go.GetComponent<CPoolerObjectLineRenderer>();
            // Only objects with a line-renderer component report the unspawn; Return still runs
            // for the rest.
            if (pooler != null) {
                CReplayManager.Instance.OnLineRendererUnspawn(pooler.UDID, pooler.IDPooler);
            }

            Return(go);
        }
    }
    #endregion

    public void CLOSE(){
    }

    public void WRITE(string content){
    }

    /// <summary>
    /// One preload entry: the pool id, how many copies to take out in the batch, and the particle
    /// profile, which only PreloadParticles reads.
    /// </summary>
    public struct PreloadItem
    {
       public string ID;
       public int Number;
       public int Profile;

       public PreloadItem(string id, int num, int profile)
       {
           // ToString on a string yields the same string; a null id throws NullReferenceException
           // here.
           ID = id.ToString();
           Number = num;
           Profile = profile;
       }

       public override string ToString()
       {
           // Profile is left out of the text form.
           return string.Format ("{0} - {1}", ID, Number);
       }
    }

    /// <summary>
    /// Preload FSM.
    /// </summary>
    /// <returns>True if there is still some object to load</returns>
    public bool PreloadFSM(List<PreloadItem> data, int beginIndex = 0, int maxObject = 999)
    {
        int i   = beginIndex;
        // Handles data[beginIndex] to data[end - 1], with end capped at data.Count. With Count 5,
        // beginIndex 0 and maxObject 999, end is 5, all five load and the call returns true; the
        // next call with beginIndex 5 returns false. So true means a batch was processed, not that
        // items remain.
        int end = Math.Min(beginIndex + maxObject, data.Count);

        if(beginIndex >= end)
        {
            return false;
        }

        for(; i < end; i++)
        {
            PreloadItem preloadItem = data[i];
            // Each ID is appended to the FSM config directory to form the resource path.
            CJsonStateTransitionInfo.LoadFromResource(CDataManager.FSMCONFIGDIR + preloadItem.ID);
        }

        return true;
    }

    /// <summary>
    /// Preload Particle.
    /// </summary>
    /// <returns>True if there is still some object to load</returns>
    public bool PreloadParticles(List<PreloadItem> data, int beginIndex = 0, int maxObject = 999)
    {
        // Holds every warm-up object so none goes back until the whole batch has been taken out.
        List<GameObject> list = new List<GameObject>();

        int i   = beginIndex;
        int end = Math.Min(beginIndex + maxObject, data.Count);

        if(beginIndex >= end)
        {
            return false;
        }

        for(; i < end; i++)
        {
            PreloadItem preloadItem = data[i];

            for(int j = 0 ; j < preloadItem.Number ; j++)
            {
                // Spawned at the origin with replay recording skipped; activation runs the
                // particle's OnEnable, so its systems start playing before being returned.
                list.Add(UseParticle(Vector3.zero, preloadItem.ID, preloadItem.Profile, true));
            }
        }

        for(int j = 0 ; j < list.Count ; j++)
        {
            // Plain Return, not ReturnParticleInstance: objects go straight back to the pool
            // without StopParticle, a count reset or replay events.
            Return(list[j]);
        }

        // Unlike the other Preload methods, this returns false once a batch reaches the end: Count
        // 5, beginIndex 0, maxObject 3 stops at 3 and returns true; beginIndex 3 then stops at 5
        // and returns false.
        if(i >= data.Count)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Preload Texts.
    /// </summary>
    /// <returns>True if there is still some object to load</returns>
    public bool PreloadTexts(List<PreloadItem> data, int beginIndex = 0, int maxObject = 999)
    {
        // Text objects come from LoadUGUI_Text, so they sit at the origin with no value set.
        List<GameObject> list = new List<GameObject>();

        int end = Math.Min(beginIndex + maxObject, data.Count);

        if(beginIndex >= end)
        {
            return false;
        }

        for(int i = beginIndex; i < end; i++)
        {
            PreloadItem preloadItem = data[i];

            for(int j = 0 ; j < preloadItem.Number ; j++)
            {
                list.Add(LoadUGUI_Text(Vector3.zero, preloadItem.ID));
            }
        }

        for(int i = 0 ; i < list.Count ; i++)
        {
            Return(list[i]);
        }

        // True whenever a batch was processed, even one that reached the end of data; callers see
        // false only on the next call.
        return true;
    }

    /// <summary>
    /// Preload Line Renderers.
    /// </summary>
    /// <returns>True if there is still some object to load</returns>
    public bool PreloadLineRenderers(List<PreloadItem> data, int beginIndex = 0, int maxObject = 999)
    {
        List<GameObject> list = new List<GameObject>();

        int end = Math.Min(beginIndex + maxObject, data.Count);

        if(beginIndex >= end)
        {
            return false;
        }

        for(int i = beginIndex; i < end; i++)
        {
            PreloadItem preloadItem = data[i];

            for(int j = 0 ; j < preloadItem.Number ; j++)
            {
                list.Add(LoadLineRenderer(preloadItem.ID));
            }
        }

        for(int i = 0 ; i < list.Count ; i++)
        {
            Return(list[i]);
        }

        // As in PreloadTexts, true means this call processed a batch.
        return true;
    }
}
