/*
 * Runs a pooled particle effect from activation to its automatic return. The manager sets
 * ParticleInfo and calls Init, which creates the timer and attaches to an entity dummy, before
 * activating the object. OnEnable then starts every ParticleSystem in the hierarchy, scaled by the
 * entity's ratio, and arms the countdown for non-looping effects. Once the object is not alive,
 * each update advances the timer; on expiry it spawns delayed follow-up particles, undoes the
 * scaling unless a stop already did, and returns the object. Only the first profile in
 * ParticleInfo is ever read.
 */
using UnityEngine;
using JCore;

public class CPoolerObjectParticle : CPoolerObject {
    public ParticleInfo ParticleInfo;

    public bool isAlive;

    private CDummyMapping pDummyMappingTMP;
    private GameObject pGameObjDummyTMP;
    private Transform pTransformFollow;

    public GameObject model;

    /// <summary>
    /// Use counter read by the manager's ReturnParticleByCount; the manager's return paths reset it
    /// to zero.
    /// </summary>
    public int countParticle = 0;

    internal JTimer particleTimer;

    /// <summary>
    /// Optional quality tiers, found by child name on each activation.
    /// </summary>
    private GameObject Low, Medium, High;

    /// <summary>
    /// 0 while the scale applied by PreUseParticle is still in place; StopParticle sets 1 and
    /// StopParticleImmediate sets 2 after undoing it, so the timed return does not divide the scale
    /// a second time.
    /// </summary>
    private int isScaleBack;

    private void OnEnable(){
        // The stop methods hide the model; reuse shows it again.
        if(model != null){
            model.SetActive(true);
        }

        Low = CGameUtility.FindObject(gameObject, "Low");
        Medium = CGameUtility.FindObject(gameObject, "Medium");
        High = CGameUtility.FindObject(gameObject, "High");
        // Quality switching happens only when all three tier children exist.
        if ( Low != null && Medium != null && High != null ) {
            CheckQualityOk();
        }

        PreUseParticle(gameObject);

        isScaleBack = 0;

        // Reads ParticleInfo and particleTimer, so Init must have run before activation, as the
        // manager's Use* methods arrange. Looping effects stay alive until a stop method arms the
        // timer.
        if(!ParticleInfo.listprofile[0].loop){
            particleTimer.SetCountDown(ParticleInfo.duration);
            isAlive = false;
        }
    }

    public override void Init()
    {
        base.Init ();

        isAlive = true;
        particleTimer = new JTimer();
        pTransformFollow = null;

        // Each early exit leaves pTransformFollow null, so the effect stays where it is placed.
        if(Entity == null){
            return;
        }

        if(Entity.UnityGameObject == null){
            return;
        }

        pDummyMappingTMP = Entity.UnityGameObject.GetComponent <CDummyMapping>();
        if(pDummyMappingTMP == null){
            return;
        }

        // The dummy name comes from the first profile.
        pGameObjDummyTMP = pDummyMappingTMP.GetDummy(ParticleInfo.listprofile[0].dummy);
        if(pGameObjDummyTMP == null){
            return;
        }

        pTransformFollow = pGameObjDummyTMP.transform;

        transform.position = pTransformFollow.position;
        if(ParticleInfo.listprofile[0].isrotate){
            transform.eulerAngles = pTransformFollow.eulerAngles;
        }
    }

    public void SetFollowTransform(Transform trans){
        pTransformFollow = trans;
    }

    public override void UpdatePoolerObject(){
        if(!isAlive){
            // Time.deltaTime inside FixedUpdate gives the fixed step, so the countdown advances
            // correctly in either update path.
            particleTimer.Update(Time.deltaTime);
            if(particleTimer.IsJustDone())
            {
                // Follow-ups flagged as delayed spawn here, when the effect ends; undelayed ones
                // spawn only from the stop methods.
                PlayNextParticle(true);

                if(isScaleBack == 0){
                    PreReturnParticle(gameObject);
                }
                
                CPoolerManager.Instance.Return(gameObject);
            }
        }

        SetPositionFollowParticle();
    }

    /// <summary>
    /// Spawns the undelayed follow-ups, turns emission off so live particles fade out, and starts
    /// the duration countdown; UpdatePoolerObject returns the object when it ends.
    /// </summary>
    public void StopParticle(){
        if (model != null) {
            model.SetActive(false);
        }

        PlayNextParticle(false);
        PreReturnParticle(gameObject);
        isScaleBack = 1;
        particleTimer.SetCountDown(ParticleInfo.duration);
        isAlive = false;
    }

    public void StopParticleImmediate(){
        if (model != null) {
            model.SetActive(false);
        }

        PlayNextParticle(false);
        PreReturnParticleImmediate(gameObject);
        isScaleBack = 2;
        particleTimer.SetCountDown(ParticleInfo.duration);
        isAlive = false;
    }

    /// <summary>
    /// Does nothing unless a follow transform exists and the first profile has isfollow set.
    /// </summary>
    public void SetPositionFollowParticle(){
        if(pTransformFollow == null){
            return;
        }

        if(!ParticleInfo.listprofile[0].isfollow){
            return;
        }

        transform.position = pTransformFollow.position;

        if(ParticleInfo.listprofile[0].isrotate){
            transform.eulerAngles = pTransformFollow.eulerAngles;
        }
    }

    /// <summary>
    /// Spawns each entry of listnextparticle whose delay flag equals delay, at this object's
    /// current position; nothing happens when the profile's nextparticle string is empty. These
    /// spawns go through UseParticle with replay recording on.
    /// </summary>
    public void PlayNextParticle(bool delay){
        if(!ParticleInfo.listprofile[0].nextparticle.Equals(string.Empty)){
            for ( int i = 0; i < ParticleInfo.listnextparticle.Count; ++i ) {
                if(delay == ParticleInfo.listnextparticle[i].delay){
                    CPoolerManager.Instance.UseParticle(transform.position, ParticleInfo.listnextparticle[i].id.ToString(), ParticleInfo.listnextparticle[i].idprofile);
                }
            }
        }
    }

    /// <summary>
    /// Recurses through every descendant. Use multiplies by ParticleScaleRatio and the PreReturn
    /// methods divide by it, so sizes stay stable across reuse: ratio 2 turns startSize 1 into 2 on
    /// use and back to 1 on return, while a skipped return step would give 4 on the next use.
    /// </summary>
    public void PreUseParticle(GameObject go){
        ParticleSystem particleSys = go.GetComponent <ParticleSystem>();
        if(particleSys != null){
            if(ParticleInfo.listprofile[0].isrotate && Entity != null){
                // startRotation is in radians, so a y angle of 90 degrees becomes about 1.571.
                particleSys.startRotation = Entity.UnityGameObject.transform.eulerAngles.y * Mathf.Deg2Rad;
            }

            if(ParticleInfo.listprofile[0].offsetposition != Vector3.zero){
                particleSys.transform.localPosition = ParticleInfo.listprofile[0].offsetposition;
            }

            // Re-enables the renderer that PreReturnParticleImmediate turns off.
            particleSys.GetComponent<Renderer>().enabled = true;
            particleSys.loop = ParticleInfo.listprofile[0].loop;
            particleSys.enableEmission = true;

            if ( Entity != null ) {
                particleSys.startSize *= Entity.ParticleScaleRatio;
            }
            particleSys.Play();
        }else{
            if ( Entity != null ) {
                go.gameObject.transform.localScale *= Entity.ParticleScaleRatio;
            }
        }

        int len = go.transform.childCount;
        for(int i = 0 ; i < len ; i++){
            PreUseParticle(go.transform.GetChild(i).gameObject);
        }
    }

    public void PreReturnParticle(GameObject go){
        ParticleSystem particleSys = go.GetComponent<ParticleSystem>();
        if(particleSys != null){
            // With emission and loop off, particles already emitted finish their lifetimes instead
            // of vanishing.
            particleSys.enableEmission = false;
            particleSys.loop = false;

            if ( Entity != null ) {
                particleSys.startSize /= Entity.ParticleScaleRatio;
            }
        } else {
            if ( Entity != null ) {
                go.gameObject.transform.localScale /= Entity.ParticleScaleRatio;
            }
        }

        int len = go.transform.childCount;
        for(int i = 0 ; i < len ; i++){
            PreReturnParticle(go.transform.GetChild(i).gameObject);
        }
    }

    public void PreReturnParticleImmediate(GameObject go){
        ParticleSystem particleSys = go.GetComponent<ParticleSystem>();
        if(particleSys != null){
            particleSys.enableEmission = false;
            particleSys.loop = false;
            // Stop(true) also stops child systems, and hiding the renderer removes the effect from
            // view at once.
            particleSys.Stop(true);
            particleSys.GetComponent<Renderer>().enabled = false;

            if ( Entity != null ) {
                particleSys.startSize /= Entity.ParticleScaleRatio;
            }
        } else {
            if ( Entity != null ) {
                go.gameObject.transform.localScale /= Entity.ParticleScaleRatio;
            }
        }
        
        int len = go.transform.childCount;
        for(int i = 0 ; i < len ; i++){
            PreReturnParticleImmediate(go.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Changes only this object and its direct children, unlike the recursive PreUse and PreReturn
    /// methods.
    /// </summary>
    public void SetAlphaColor(float value){
        ParticleSystem particleSys = GetComponent <ParticleSystem>();
        if(particleSys != null){
            ChangeAlphaColor(particleSys, value);
        }

        int len = transform.childCount;
        for(int i = 0 ; i < len ; i++){
            Transform child = transform.GetChild(i);
            particleSys = child.GetComponent<ParticleSystem>();
            if(particleSys == null){
                continue;
            }

            ChangeAlphaColor(particleSys, value); 
        }
    }

    private void ChangeAlphaColor(ParticleSystem particle, float value){
        Color c = particle.startColor;
        c.a = value;
        particle.startColor = c;
    }

    public void AddCount(){
        countParticle++;
    }

    public void RemoveCount(){
        countParticle--;
    }

    public int GetCount(){
        return countParticle;
    }

    /// <summary>
    /// Tiers are cumulative: Medium shows Low and Medium, High shows all three, and any other level
    /// leaves all three hidden.
    /// </summary>
    private void CheckQualityOk() {
        JAutoQualitySetting.EParticleSystem particleState = JAutoQualitySetting.GetInstance().QualityParticleSystemLevel;
        Low.SetActive(false); 
        Medium.SetActive(false);
        High.SetActive(false); 
        switch ( particleState ) {
            case JAutoQualitySetting.EParticleSystem.Low: {
                    Low.SetActive(true);
                } break;
            case JAutoQualitySetting.EParticleSystem.Medium: {
                    Low.SetActive(true);
                    Medium.SetActive(true);
                } break;
            case JAutoQualitySetting.EParticleSystem.High: {
                    Low.SetActive(true);
                    Medium.SetActive(true);
                    High.SetActive(true);
                } break;
            default: break;
        }
    }
}
