/*
 * Resolves configs, fonts and prefabs by asking the DLC manager first and falling back to Unity
 * Resources when it returns null. Synchronous getters return the asset or null, and the local
 * fallbacks log when nothing is found. GetPrefabAcsync does not call back directly: it queues a
 * job in the static m_AcsynJobs list, and Update must be called every frame to poll pending
 * requests and fire their callbacks on the main thread.
 */
using UnityEngine;
using JCore;
using System.Collections.Generic;
using System;

public static class CDlcUtility
{
    /// <summary>
    /// GetPrefabAcsync sets only one of the two requests: the DLC request if the DLC manager
    /// returned one, otherwise the Resources request.
    /// </summary>
    private struct AcsyncJob
    {
        public Action<UnityEngine.Object, System.Object> Callback;
        public AssetBundleRequest UnityResourceRequestDLC;
        public ResourceRequest UnityResourceRequest;
        public System.Object ExtraData;
    }
    
    /// <summary>
    /// Pending async loads; jobs are added by GetPrefabAcsync and removed by Update once their
    /// request completes.
    /// </summary>
    static List<AcsyncJob> m_AcsynJobs          = new List<AcsyncJob>();
    
    public static string GetConfigID()
    {
        // Reads the config stored at Configs/__confighash__ through the same DLC-then-Resources
        // lookup as GetConfig.
        return CDlcUtility.GetConfig("Configs/__confighash__");
    }
    
    public static string GetConfig(string name)
    {
        // The DLC lookup uses the ".txt" extension; on a miss, the same name without an extension
        // is tried in Resources, and null is returned if neither has it.
        TextAsset ta = GetResourceFromDLC("configs", name, ".txt") as TextAsset;
        if(ta == null)
        {
            return LoadTextFromLocalResource(name);
        }
        return ta.text;
    }

    static private string LoadTextFromLocalResource(string name)
    {
        TextAsset ta = Resources.Load(name) as TextAsset;
        if (ta == null)
        {
            JLog.Log(ELoglevel.WARN, name + " is not found");
            return null;
        }
        return ta.text;
    }

    static private Font GetTextFontFromLocalResource(string name)
    {
        // The Resources fallback prefixes "Font/", whereas the DLC lookup in GetTextFont uses the
        // name as given.
        Font ta = Resources.Load("Font/" + name, typeof(Font)) as Font;
        if (ta == null)
        {
            JLog.Log(ELoglevel.ERROR, name + " is not found");
        }
        return ta;
    }

    static private UnityEngine.Object GetPrefabFromLocalResource(string name)
    {
        UnityEngine.Object obj = Resources.Load(name);
        if(obj == null)
        {
            JLog.Log(ELoglevel.ERROR, name + " is not found");
        }
        return obj;
    }

    static private T GetPrefabFromLocalResourceWithType<T>(string name) where T : UnityEngine.Object
    {
        T obj = Resources.Load<T>(name);
        if (obj == null)
        {
            JLog.Log(ELoglevel.ERROR, name + " is not found");
        }
        return obj;
    }


    static private UnityEngine.Object GetResourceFromDLC(string pack, string name, string ext)
    {
        UnityEngine.Object obj = JServerManager.Instance.DLCManager.LoadResource(name, ext);
        if (obj == null)
        {
            return null;
        }
        return obj;

    }

    static private T GetResourceFromDLC<T>(string pack, string name, string ext) where T : UnityEngine.Object
    {
        T obj = JServerManager.Instance.DLCManager.LoadResource<T>(name, ext);
        if (obj == null)
        {
            return null;
        }
        return obj;

    }

    static private AssetBundleRequest GetResourceFromDLCAcsync(string pack, string name, string ext)
    {
        AssetBundleRequest objRequest = JServerManager.Instance.DLCManager.LoadResourceAcsync(name, ext);
        if (objRequest == null)
        {
            return null;
        }
        return objRequest;

    }

    /// <summary>
    /// Fonts default to the ".asset" extension in the DLC lookup; a null result falls back to
    /// Resources/Font/.
    /// </summary>
    static public Font GetTextFont(string name,string ext = ".asset")
    {
        Font obj = GetResourceFromDLC<Font>("prefabs", name, ext);
        if (obj == null)
        {
            return GetTextFontFromLocalResource(name);
        }
        return obj;
    }

    static public UnityEngine.Object GetPrefab(string name, string ext = ".prefab")
    {
        UnityEngine.Object obj = GetResourceFromDLC("prefabs", name, ext);
        if (obj == null)
        {
            return GetPrefabFromLocalResource(name);
        }
        return obj;
    }

    static public T GetPrefab<T>(string name, string ext = ".prefab") where T : UnityEngine.Object
    {
        T obj = GetResourceFromDLC<T>("prefabs", name, ext);
        if (obj == null)
        {
            return GetPrefabFromLocalResourceWithType<T>(name);
        }
        return obj;
    }

    /// <summary>
    /// Returns either the DLC AssetBundleRequest or a Resources ResourceRequest as an
    /// AsyncOperation, so the caller polls it and casts it to read the asset.
    /// </summary>
    static public AsyncOperation GetPrefabAcsyncV2(string name)
    {
        AsyncOperation obj = GetResourceFromDLCAcsync("prefabs", name, ".prefab");
        if (obj == null)
        {
            obj = Resources.LoadAsync(name);
        }
        return obj;
    }
    /// <summary>
    /// The callback is not invoked here; it fires from a later Update call once the request is
    /// done, receiving the loaded asset and extraData.
    /// </summary>
    static public void GetPrefabAcsync(string name, Action<UnityEngine.Object, System.Object> callback, System.Object extraData = null)
    {
        AcsyncJob job = new AcsyncJob();
        
        job.UnityResourceRequestDLC = GetResourceFromDLCAcsync("prefabs", name, ".prefab");
        if (job.UnityResourceRequestDLC == null)
        {
            job.UnityResourceRequest = Resources.LoadAsync(name);
        }
        
        job.ExtraData = extraData;
        job.Callback = callback;
        m_AcsynJobs.Add(job);
    }

    /// <summary>
    /// Loads from Resources only; an error is logged when nothing is found, but the array is still
    /// returned.
    /// </summary>
    static public UnityEngine.Object[] GetPackage(string packageName)
    {
        UnityEngine.Object[] result = Resources.LoadAll(packageName);
        if(result.Length == 0 || result == null)
        {
            JLog.Log(ELoglevel.ERROR, packageName + " is not found");
        }
        return result;
    }

    /// <summary>
    /// Because each job has only one non-null request, at most one branch below fires for it. After
    /// a removal, i is stepped back so the job that shifts into slot i is not skipped. The callback
    /// runs before removal, and jobs it queues are appended and polled later in the same loop.
    /// </summary>
    static public void Update(float dt)
    {
        for(int i=0; i < m_AcsynJobs.Count; ++i)
        {
            AcsyncJob job = m_AcsynJobs[i];
            if (job.UnityResourceRequestDLC != null && job.UnityResourceRequestDLC.isDone)
            {
                job.Callback(job.UnityResourceRequestDLC.asset, job.ExtraData);
                m_AcsynJobs.RemoveAt(i);
                --i;
            }
            if (job.UnityResourceRequest != null && job.UnityResourceRequest.isDone)
            {
                job.Callback(job.UnityResourceRequest.asset, job.ExtraData);
                m_AcsynJobs.RemoveAt(i);
                --i;
            }
        
        }
    }

}
