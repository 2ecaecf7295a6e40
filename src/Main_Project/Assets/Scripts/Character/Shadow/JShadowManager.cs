/*
 * Manages blob shadow objects for characters. CreateShadow spawns one shadow prefab per entity and
 * appends the entity and its shadow to two lists at the same index; both update paths act only
 * when the lists are non-empty and equal in length. Start maps JAutoQualitySetting's DynamicShadow
 * onto High or Low and enables the Shadow Light only for High. Update runs UpdateShadow every 0.02
 * s to show, hide and move shadows, and FixedUpdate reacts to changes in m_CurrentQuality by
 * toggling the light and the blob shadows.
 */
using UnityEngine;
using System.Collections.Generic;
public class JShadowManager : MonoBehaviour
{
    public EShadowQuality m_CurrentQuality = EShadowQuality.High;

    /// <summary>
    /// game object that used to contain all shadow object for easy accessing transform
    /// </summary>
    GameObject m_ShadowRoot;

    /// <summary>
    /// contains all characters info, used for checking current character status
    /// </summary>
    /// 
    List<CEntity> m_Characters;

    /// <summary>
    /// contains all shadow object on scene, and pair with their owner character
    /// </summary>
    List<GameObject> m_Shadow;
    JCore.JTimer m_UpdateTimer = new JCore.JTimer();
    EShadowQuality m_LastQuality;
    float ShadowUpdateInterval = 0.02f;
    GameObject light;

    Vector3 m_tempVector;
    private static JShadowManager m_instance;

    public static JShadowManager Instance
    {
        get
        {
            return m_instance;
        }
    }

    public void Awake()
    {
        // The instance that most recently ran Awake becomes Instance; before any Awake it is null.
        m_instance = this;
    }

    void Start()
    {
        // GetInstance creates the quality component if it does not exist yet.
        JAutoQualitySetting.EDynamicShadow dynamicShadow = JAutoQualitySetting.GetInstance().DynamicShadow;
        if (dynamicShadow == JAutoQualitySetting.EDynamicShadow.Real) // EDynamicShadow.Real -> EShadowQuality.High
        {
            m_CurrentQuality = EShadowQuality.High;
        }
        else
        {
            m_CurrentQuality = EShadowQuality.Low;
        }

        m_Characters = new List<CEntity>();
        m_Shadow = new List<GameObject>();
        m_LastQuality = m_CurrentQuality;
        if (m_ShadowRoot == null)
        {
            m_ShadowRoot = new GameObject("JShadow");
        }
        m_UpdateTimer.SetCountDown(ShadowUpdateInterval);
        light = GameObject.Find("Shadow Light");
        if (m_CurrentQuality != EShadowQuality.Low)
        {
            if (light != null)
                light.GetComponent<Light>().enabled = true;
        }
        else
        {
            if (light != null)
                light.GetComponent<Light>().enabled = false;
        }
        // Sets Unity's shadow draw distance to 1000 units for the real-time light.
        QualitySettings.shadowDistance = 1000;
    }

    void SetActiveShadow(bool active)
    {
        if (m_Characters.Count > 0 && m_Characters.Count == m_Shadow.Count)
        {
            for (int i = 0; i < m_Characters.Count; i++)
            {
                // Only shadows not already in the requested state are toggled, and entities whose
                // GameObject name contains c are skipped.
                if (m_Shadow[i].activeInHierarchy == !active &&
                    !m_Characters[i].UnityGameObject.name.Contains("c"))
                    m_Shadow[i].SetActive(active);
            }
        }
    }

    void FixedUpdate()
    {
        if (!enabled)
        {
            return;
        }

        // m_CurrentQuality is public, so a change made after Start is picked up here on the next
        // physics step.
        if (m_LastQuality != m_CurrentQuality)
        {
            m_LastQuality = m_CurrentQuality;
            if (m_CurrentQuality != EShadowQuality.Low)
            {
                SetActiveShadow(false);
                if (light != null)
                    light.GetComponent<Light>().enabled = true;
            }
            else
            {
                SetActiveShadow(true);
                if (light != null)
                    light.GetComponent<Light>().enabled = false;
            }
        }
    }

    void Update()
    {
        if (!enabled)
        {
            return;
        }

        // Advances the countdown by Time.fixedDeltaTime each rendered frame; when it finishes,
        // shadows are refreshed and the countdown restarts.
        m_UpdateTimer.Update(Time.fixedDeltaTime);

        if (m_UpdateTimer.IsJustDone())
        {
            UpdateShadow();
            m_UpdateTimer.SetCountDown(ShadowUpdateInterval);
        }
    }

    void UpdateShadow()
    {
        if (m_Characters.Count > 0 && m_Characters.Count == m_Shadow.Count)
        {
            for (int i = 0; i < m_Characters.Count; i++)
            {
                // Shadows follow only active characters with health above 0; any other character's
                // shadow is hidden.
                if (m_Characters[i].UnityGameObject.activeInHierarchy &&
                    m_Characters[i].GetHealth() > 0)
                {
                    if (!m_Shadow[i].activeInHierarchy)
                    {
                        // An inactive shadow is switched on only at Low quality or when the
                        // entity's Name starts with c. Otherwise it stays hidden but is still
                        // moved below.
                        if (m_CurrentQuality == EShadowQuality.Low || m_Characters[i].Name[0] == 'c')
                        {
                            m_Shadow[i].SetActive(true);
                            continue;
                        }
                    }

                    m_tempVector = m_Characters[i].UnityGameObject.GetComponent<CDummyMapping>().GetDummy(EDummyType.Pelvis).transform.position;
                    // Zeroing y puts the shadow on the ground plane under the pelvis: for example,
                    // a pelvis at (3, 1.2, 5) gives (3, 0, 5). The character needs a CDummyMapping
                    // component with a Pelvis dummy.
                    m_tempVector.y = 0;
                    m_Shadow[i].transform.position = m_tempVector;
                }
                else
                {
                    if (m_Shadow[i].activeInHierarchy)
                        m_Shadow[i].SetActive(false);
                }
            }
        }
    }

    public void CreateShadow(CEntity target)
    {
        if (!enabled)
        {
            return;
        }
        // Nothing is created if the prefab fails to load or the entity data is not CCharacterData.
        Object prefab = CDlcUtility.GetPrefab("Prefabs/Shadow/ShadowPrefab", ".prefab");
        if (prefab != null)
        {
            CCharacterData data = target.GetEntityData() as CCharacterData;
            if (data == null)
                return;
            GameObject spawn = GameObject.Instantiate(prefab) as GameObject;
            spawn.transform.parent = m_ShadowRoot.transform;
            // Shadow size is the body diameter: for example, a radius of 0.5 gives a scale of 1 on
            // every axis.
            float scaling = data.GetBodyRadius() * 2;
            // Entities whose GameObject name contains c or p always get a visible shadow; others
            // get one only at Low quality.
            if (target.UnityGameObject.name.Contains("c") || target.UnityGameObject.name.Contains("p"))
                spawn.gameObject.SetActive(true);
            else if (m_CurrentQuality == EShadowQuality.Low)
                spawn.gameObject.SetActive(true);
            else
                spawn.gameObject.SetActive(false);
            spawn.name = target.Name;
            spawn.transform.localScale = new Vector3(scaling, scaling, scaling);
            // Both lists grow together, so index i pairs an entity with its shadow.
            m_Characters.Add(target);
            m_Shadow.Add(spawn);
        }
    }
}
