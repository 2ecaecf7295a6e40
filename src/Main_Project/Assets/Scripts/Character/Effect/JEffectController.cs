/*
 * Switches between three effect-quality variants kept as child objects named Level1, Level2 and
 * Level3, which Start finds and caches at indices 0 to 2. SetLevel shows or hides each variant and
 * needs Start to have run first. UpdateEffect shows or hides children of the active levels by
 * their squared distance to the main camera.
 */
using UnityEngine;
using System.Collections.Generic;

public class JEffectController : MonoBehaviour
{
    /// <summary>
    /// control effect quality, change by skill effect quality
    /// </summary>
    List<GameObject> m_Level;
    List<List<GameObject>> m_LevelChild;
    Transform temp;
    /// <summary>
    /// Compared against a squared distance, so 200000 means a radius of about 447 units.
    /// </summary>
    public int distance = 200000;
    Camera cam;
    JCore.JTimer m_UpdateTimer = new JCore.JTimer();
    float UpdateInterval = 1.0f;
	// Use this for initialization
	void Start () 
    {
        cam = Camera.main;
        m_UpdateTimer.SetCountDown(UpdateInterval);
        m_Level = new List<GameObject>();
        // Each child must exist: FindChild returns null for a missing one, and reading gameObject
        // from null throws.
        for (int i = 1; i <= 3; i++)
            m_Level.Add(transform.FindChild("Level" + i).gameObject);
	}

    public void SetLevel(bool level1, bool level2, bool level3)
    {
        m_Level[0].SetActive(level1);
        m_Level[1].SetActive(level2);
        m_Level[2].SetActive(level3);
    }
	
	// Update is called once per frame
	void Update () 
    {
	    
	}

    void UpdateEffect()
    {
        for (int i = 0; i < m_Level.Count; i++)
        {
            if (m_Level[i].activeInHierarchy)
            {
                for (int j = 0; j < m_LevelChild[i].Count; j++)
                {
                    temp = m_LevelChild[i][j].transform;
                    if (Vector3.SqrMagnitude(temp.position - cam.transform.position) <= distance)
                    {
                        if (!temp.gameObject.activeInHierarchy)
                            temp.gameObject.SetActive(true);
                    }
                    else if (temp.gameObject.activeInHierarchy)
                        temp.gameObject.SetActive(false);
                }
            }
        }
    }
}
