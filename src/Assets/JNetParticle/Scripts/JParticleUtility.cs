/*
 * Loads particle, projectile and entity-projectile settings from three JSON configs parsed with
 * MiniJSON, and holds the parsed results in static lists for lookups. Runtime methods get the
 * config text through CDlcUtility.GetConfig and parse it on the first lookup, when the matching
 * static list or dictionary is still empty. Once filled, these caches are never cleared or
 * reloaded. Editor methods read the raw .txt files under Assets/Resources relative to the current
 * directory, change the parsed dictionary tree in place and write the whole file back. Entity
 * entries hold projectile IDs for four skill slots, and those IDs point at entries in the
 * projectile builder config.
 */
using System;
using System.Collections.Generic;
using JCore.MiniJSON;
using System.IO;
using System.Globalization;
using UnityEngine;

public class JParticleUtility
{
    /// <summary>
    /// Maps a particle id to its prefab file name without folder or extension. It is filled once by
    /// ImportDictionaryParticle on the first GetPrefabNameByID call.
    /// </summary>
    public static Dictionary<int, string> dictParticle = new Dictionary<int, string>();
    /// <summary>
    /// Cache filled by ImportProjectileConfig. GetInfoProjectile hands out these same objects, so a
    /// caller that changes a returned ProjectileInfo changes what every later lookup sees.
    /// </summary>
    public static List<ProjectileInfo> ListProjectile = new List<ProjectileInfo>();
    /// <summary>
    /// Cache of every particle with all its profiles, filled by ImportParticleInfo. GetParticleByID
    /// builds a filtered view from it on each call.
    /// </summary>
    public static List<ParticleInfo> ListParticleInfo = new List<ParticleInfo>();
    /// <summary>
    /// Cache filled by ImportEntityProjectileConfig. GetEntityProjectile returns these same
    /// objects, not copies.
    /// </summary>
    public static List<EntityProjectile> ListEntityProjectile = new List<EntityProjectile>();

    /// <summary>
    /// Appends every particle in the config to ListParticleInfo without clearing it first, so it
    /// must only run while the list is empty. The root must be a JSON array. Each particle needs
    /// id, prefab, name, duration and profile, and each profile needs every key read below except
    /// nextparticle; a missing key throws KeyNotFoundException.
    /// </summary>
    private static void ImportParticleInfo()
    {
        string strConfig = CDlcUtility.GetConfig("Configs/Particles/NewParticlesConfig");
        List<object> config = (List<object>)Json.Deserialize(strConfig);

        for (int i = 0; i < config.Count; i++)
        {
            Dictionary<string, object> particle = (Dictionary<string, object>)config[i];

            ParticleInfo info = new ParticleInfo();
            info.id = int.Parse(particle["id"].ToString());
            info.prefab = particle["prefab"].ToString();
            info.name = particle["name"].ToString();
            info.duration = float.Parse(particle["duration"].ToString());
            List<ParticleProfile> listProfile = new List<ParticleProfile>();

            List<object> profiles = (List<object>)particle["profile"];
            string nextparticles = string.Empty;
            // parse from id to list object
            for (int j = 0; j < profiles.Count; j++)
            {
                Dictionary<string, object> profile = (Dictionary<string, object>)profiles[j];
                ParticleProfile pProfile = new ParticleProfile();
                pProfile.id = int.Parse(profile["id_profile"].ToString());
                pProfile.name = profile["name"].ToString();
                // The number is narrowed through byte before the cast to EDummyType, so only
                // values that fit in a byte map to the enum directly.
                pProfile.dummy = (EDummyType)(byte)int.Parse(profile["dummy"].ToString());
                // These are unboxing casts, so the JSON must hold the literals true or false. A
                // quoted "true" would throw InvalidCastException.
                pProfile.isfollow = (bool)profile["isfollow"];
                pProfile.isrotate = (bool)profile["isrotate"];
                pProfile.loop = (bool)profile["loop"];
                pProfile.offsetposition = Str2Vector3(profile["offsetposition"].ToString());
                pProfile.offsetrotation = Str2Vector3(profile["offsetrotation"].ToString());

                // nextparticle is the only optional profile key. A missing one becomes an empty
                // string, so later code can always compare it with string.Empty.
                if (profile.ContainsKey("nextparticle"))
                {
                    pProfile.nextparticle = profile["nextparticle"].ToString();
                    // Non-empty links from all profiles of this particle are joined with commas.
                    // For example, profile links "12-3-1" and "15-1-0" give "12-3-1,15-1-0", which
                    // is then parsed as a single list for the whole particle.
                    if (pProfile.nextparticle != string.Empty)
                        nextparticles += (nextparticles == string.Empty ? string.Empty : ",") + pProfile.nextparticle;
                }
                else
                {
                    pProfile.nextparticle = string.Empty;
                }

                listProfile.Add(pProfile);
            }

            // listnextparticle belongs to the particle, not to a profile, so it cannot tell which
            // profile a link came from.
            info.listprofile = listProfile;
            // parse nextparticle 
            if (nextparticles != string.Empty)
            {
                List<NextParticleInfo> listnext = new List<NextParticleInfo>();
                string[] arrNextParticle = nextparticles.Split(new char[] { ',' });
                foreach (string strParId in arrNextParticle)
                {
                    // Each link has the form id-profile-delay. For example, "12-3-1" gives id 12,
                    // idprofile 3 and delay true. A link with fewer than three dash-separated
                    // parts throws IndexOutOfRangeException.
                    string[] arrId = strParId.Split(new char[] { '-' });
                    NextParticleInfo nextinfo = new NextParticleInfo();
                    nextinfo.id = int.Parse(arrId[0]);
                    nextinfo.idprofile = int.Parse(arrId[1]);
                    // Only the value 1 sets delay. Any other integer, including 2, leaves it
                    // false.
                    nextinfo.delay = int.Parse(arrId[2]) == 1 ? true : false;
                    listnext.Add(nextinfo);
                }

                // When no profile has a link, listnextparticle is never assigned and keeps the
                // default that ParticleInfo gives it.
                info.listnextparticle = listnext;
            }
            ListParticleInfo.Add(info);
        }
    }

    /// <summary>
    /// Returns a new ParticleInfo that copies the cached particle's fields but keeps only the one
    /// profile whose id equals profileid. If the particle is found but the profile is not,
    /// listprofile is empty. If no particle matches, the fresh object comes back with none of its
    /// fields set, not null.
    /// </summary>
    public static ParticleInfo GetParticleByID(int id, int profileid)
    {
        // Loads the cache lazily on the first call. A config with no entries leaves the list
        // empty, so the import runs again on every later call.
        if (ListParticleInfo.Count == 0 || ListParticleInfo == null)
        {
            ImportParticleInfo();
        }

        ParticleInfo info = new ParticleInfo();

        for (int i = 0; i < ListParticleInfo.Count; i++)
        {
            if (id == ListParticleInfo[i].id)
            {
                info.id = ListParticleInfo[i].id;
                info.name = ListParticleInfo[i].name;
                info.prefab = ListParticleInfo[i].prefab;
                // This assigns the cached list object itself, so the result and the cache share
                // the same next-particle links.
                info.listnextparticle = ListParticleInfo[i].listnextparticle;

                info.duration = ListParticleInfo[i].duration;

                info.listprofile = new List<ParticleProfile>();
                for (int j = 0; j < ListParticleInfo[i].listprofile.Count; j++)
                {
                    // Only the first profile with the matching id is taken, because of the break
                    // that follows.
                    if(ListParticleInfo[i].listprofile[j].id == profileid)
                    {
                        info.listprofile.Add(ListParticleInfo[i].listprofile[j]);
                        break;
                    }
                }

                // Stops at the first particle with this id. Later duplicates in the config are
                // never returned.
                break;
            }
        }

        return info;
    }

    // Dictionary Importer
    public static void ImportDictionaryParticle()
    {
        string strConfig = CDlcUtility.GetConfig("Configs/Particles/NewParticlesConfig");
        List<ParticleInfo> listfile = new List<ParticleInfo>();
        List<object> config = (List<object>)Json.Deserialize(strConfig);

        for (int i = 0; i < config.Count; i++)
        {
            Dictionary<string, object> particle = (Dictionary<string, object>)config[i];

            dictParticle.Add(
                int.Parse(particle["id"].ToString()),
                Path.GetFileNameWithoutExtension(particle["prefab"].ToString())
                );                       
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException for an id that is not in the config; it does not return null or
    /// an empty string.
    /// </summary>
    public static string GetPrefabNameByID(int id)
    {
        if (dictParticle.Count == 0)
            ImportDictionaryParticle();

        return dictParticle[id];
    }

    // For Editor
    public static ParticleInfo GetParticleByPrefab(string prefab)
    {
        // The path is built from the process's current directory with backslash separators, so it
        // only resolves when the working directory is the project root.
        StreamReader fileconfig = new StreamReader(Directory.GetCurrentDirectory() + "\\Assets\\Resources\\" +
            "Configs\\Particles\\NewParticlesConfig.txt");
        string strConfig = fileconfig.ReadToEnd();
        fileconfig.Close();

        List<ParticleInfo> listfile = new List<ParticleInfo>();
        List<object> config = (List<object>)Json.Deserialize(strConfig);

        for (int i = 0; i < config.Count; i++)
        {
            Dictionary<string, object> particle = (Dictionary<string, object>)config[i];

            if (prefab == particle["prefab"].ToString())
            {
                ParticleInfo info = new ParticleInfo();
                info.id = int.Parse(particle["id"].ToString());
                info.prefab = particle["prefab"].ToString();
                info.name = particle["name"].ToString();
                info.duration = float.Parse(particle["duration"].ToString());
                List<ParticleProfile> listProfile = new List<ParticleProfile>();

                List<object> profiles = (List<object>)particle["profile"];
                // parse from id to list object
                for (int j = 0; j < profiles.Count; j++)
                {
                    Dictionary<string, object> profile = (Dictionary<string, object>)profiles[j];
                    ParticleProfile pProfile = new ParticleProfile();
                    pProfile.id = int.Parse(profile["id_profile"].ToString());
                    pProfile.name = profile["name"].ToString();
                    pProfile.dummy = (EDummyType)(byte)int.Parse(profile["dummy"].ToString());
                    pProfile.isfollow = (bool)profile["isfollow"];
                    pProfile.isrotate = (bool)profile["isrotate"];
                    pProfile.loop = (bool)profile["loop"];
                    pProfile.offsetposition = Str2Vector3(profile["offsetposition"].ToString());
                    pProfile.offsetrotation = Str2Vector3(profile["offsetrotation"].ToString());
                    // Unlike ImportParticleInfo, this reads nextparticle without a ContainsKey
                    // check, so a profile missing that key throws KeyNotFoundException.
                    pProfile.nextparticle = profile["nextparticle"].ToString();

                    listProfile.Add(pProfile);
                }

                info.listprofile = listProfile;
                return info;
            }
        }

        return null;
    }

    /// <summary>
    /// Parses the raw config file on every call and returns freshly built profiles for the first
    /// particle with this id, or null when no id matches.
    /// </summary>
    public static List<ParticleProfile> GetProfileParticleById(int id)
    {
        StreamReader fileconfig = new StreamReader(Directory.GetCurrentDirectory() + "\\Assets\\Resources\\" +
            "Configs\\Particles\\NewParticlesConfig.txt");
        string strConfig = fileconfig.ReadToEnd();
        fileconfig.Close();

        List<ParticleInfo> listfile = new List<ParticleInfo>();
        List<object> config = (List<object>)Json.Deserialize(strConfig);

        for (int i = 0; i < config.Count; i++)
        {
            Dictionary<string, object> particle = (Dictionary<string, object>)config[i];

            if (id == int.Parse(particle["id"].ToString()))
            {
                List<ParticleProfile> listProfile = new List<ParticleProfile>();

                List<object> profiles = (List<object>)particle["profile"];
                // parse from id to list object
                for (int j = 0; j < profiles.Count; j++)
                {
                    Dictionary<string, object> profile = (Dictionary<string, object>)profiles[j];
                    ParticleProfile pProfile = new ParticleProfile();
                    pProfile.id = int.Parse(profile["id_profile"].ToString());
                    pProfile.name = profile["name"].ToString();
                    pProfile.dummy = (EDummyType)(byte)int.Parse(profile["dummy"].ToString());
                    pProfile.isfollow = (bool)profile["isfollow"];
                    pProfile.isrotate = (bool)profile["isrotate"];
                    pProfile.loop = (bool)profile["loop"];
                    pProfile.offsetposition = Str2Vector3(profile["offsetposition"].ToString());
                    pProfile.offsetrotation = Str2Vector3(profile["offsetrotation"].ToString());
                    pProfile.nextparticle = profile["nextparticle"].ToString();

                    listProfile.Add(pProfile);
                }

                return listProfile;
            }
        }

        return null;
    }

    // For Editor
    public static List<ParticleInfo> ReadConfigEditor()
    {
        StreamReader fileconfig = new StreamReader(Directory.GetCurrentDirectory() + "\\Assets\\Resources\\" +
            "Configs\\Particles\\NewParticlesConfig.txt");
        string strConfig = fileconfig.ReadToEnd();
        fileconfig.Close();
        // Returns before deserializing, so an empty file never reaches the cast to List.
        if (strConfig == string.Empty)
            return null;

        List<ParticleInfo> listfile = new List<ParticleInfo>();
        List<object> config = (List<object>)Json.Deserialize(strConfig);

        for (int i = 0; i < config.Count; i++)
        {
            Dictionary<string, object> particle = (Dictionary<string, object>)config[i];

            ParticleInfo info = new ParticleInfo();
            info.id = int.Parse(particle["id"].ToString());
            info.prefab = particle["prefab"].ToString();
            info.name = particle["name"].ToString();
            info.duration = float.Parse(particle["duration"].ToString());
            List<ParticleProfile> listProfile = new List<ParticleProfile>();

            List<object> profiles = (List<object>)particle["profile"];
            // parse from id to list object
            for (int j = 0; j < profiles.Count; j++)
            {
                Dictionary<string, object> profile = (Dictionary<string, object>)profiles[j];
                ParticleProfile pProfile = new ParticleProfile();
                pProfile.id = int.Parse(profile["id_profile"].ToString());
                pProfile.name = profile["name"].ToString();
                pProfile.dummy = (EDummyType)(byte)int.Parse(profile["dummy"].ToString());
                pProfile.isfollow = (bool)profile["isfollow"];
                pProfile.isrotate = (bool)profile["isrotate"];
                pProfile.loop = (bool)profile["loop"];
                pProfile.offsetposition = Str2Vector3(profile["offsetposition"].ToString());
                pProfile.offsetrotation = Str2Vector3(profile["offsetrotation"].ToString());

                // The raw link string is kept as-is, and listnextparticle is never built by this
                // method.
                pProfile.nextparticle = profile["nextparticle"].ToString();

                listProfile.Add(pProfile);
            }

            info.listprofile = listProfile;
            listfile.Add(info);
        }

        return listfile;
    }

    // To Develop Release
    public static List<ParticleInfo> ReadAndParseParticleConfig()
    {
        string strConfig = CDlcUtility.GetConfig("Configs/Particles/NewParticlesConfig");
        if (strConfig == string.Empty)
            return null;

        List<ParticleInfo> listfile = new List<ParticleInfo>();
        List<object> config = (List<object>)Json.Deserialize(strConfig);

        for (int i = 0; i < config.Count; i++)
        {
            Dictionary<string, object> particle = (Dictionary<string, object>)config[i];

            ParticleInfo info = new ParticleInfo();
            info.id = int.Parse(particle["id"].ToString());            
            info.prefab = particle["prefab"].ToString();
            info.name = particle["name"].ToString();
            info.duration = float.Parse(particle["duration"].ToString());
            List<ParticleProfile> listProfile = new List<ParticleProfile>();

            List<object> profiles = (List<object>)particle["profile"];
            // parse from id to list object
            for (int j = 0; j < profiles.Count; j++)
            {
                Dictionary<string, object> profile = (Dictionary<string, object>)profiles[j];
                ParticleProfile pProfile = new ParticleProfile();
                pProfile.id = int.Parse(profile["id_profile"].ToString());
                pProfile.name = profile["name"].ToString();
                pProfile.dummy = (EDummyType)(byte)int.Parse(profile["dummy"].ToString());
                pProfile.isfollow = (bool)profile["isfollow"];
                pProfile.isrotate = (bool)profile["isrotate"];
                pProfile.loop = (bool)profile["loop"];
                pProfile.offsetposition = Str2Vector3(profile["offsetposition"].ToString());
                pProfile.offsetrotation = Str2Vector3(profile["offsetrotation"].ToString());

                pProfile.nextparticle = profile["nextparticle"].ToString();

                listProfile.Add(pProfile);
            }

            info.listprofile = listProfile;
            listfile.Add(info);
        }

        return listfile;
    }

    /// <summary>
    /// Rescans the whole config on each call.
    /// </summary>
    public static string GetParticleNameByID(int id)
    {
        string strConfig = CDlcUtility.GetConfig("Configs/Particles/NewParticlesConfig");

        // The two empty results mean different things: null means the config text was empty, and
        // string.Empty means the config has no entry with this id.
        if (strConfig == string.Empty)
            return null;

        List<ParticleInfo> listfile = new List<ParticleInfo>();
        List<object> config = (List<object>)Json.Deserialize(strConfig);

        for (int i = 0; i < config.Count; i++)
        {
            Dictionary<string, object> particle = (Dictionary<string, object>)config[i];

            if (id == int.Parse(particle["id"].ToString()))
                return particle["name"].ToString();
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns the name of the first profile matching profileid inside a particle matching id. The
    /// search continues into later particles with the same id if the first one has no such profile.
    /// Returns string.Empty when nothing is found.
    /// </summary>
    public static string GetProfileNameByID(int id, int profileid)
    {
        string strConfig = CDlcUtility.GetConfig("Configs/Particles/NewParticlesConfig");

        if (strConfig == string.Empty)
            return null;

        List<ParticleInfo> listfile = new List<ParticleInfo>();
        List<object> config = (List<object>)Json.Deserialize(strConfig);

        for (int i = 0; i < config.Count; i++)
        {
            Dictionary<string, object> particle = (Dictionary<string, object>)config[i];

            if (id == int.Parse(particle["id"].ToString()))
            {
                List<object> profiles = (List<object>)particle["profile"];
                for (int j = 0; j < profiles.Count; j++)
                {
                    Dictionary<string, object> profile = (Dictionary<string, object>)profiles[j];
                    if (profileid == int.Parse(profile["id_profile"].ToString()))
                        return profile["name"].ToString();
                }
            }
        }

        return string.Empty;
    }

    // To Develop Release, Common

    private static Vector3 Str2Vector3(string value)
    {
        value = value.Replace('(', ' ');
        value = value.Replace(')', ' ');
        string[] valuecomponent = value.Split(new char[] { ',' });

        return new Vector3(
            float.Parse(valuecomponent[0], CultureInfo.InvariantCulture),
            float.Parse(valuecomponent[1], CultureInfo.InvariantCulture),
            float.Parse(valuecomponent[2], CultureInfo.InvariantCulture)
            );
    }

    /// <summary>
    /// The search starts at 0, so an empty list or a list of only negative ids returns 0. For
    /// example, profile ids 1, 4 and 2 give 4.
    /// </summary>
    public static int FindMaxID(List<ParticleProfile> list)
    {
        int max = 0;

        for(int i = 0; i < list.Count; i++)
        {
            if(list[i].id > max)
            {
                max = list[i].id;
            }
        }

        return max;
    }

    /// <summary>
    /// Works the same way as the profile overload, applied to particle ids.
    /// </summary>
    public static int FindMaxID(List<ParticleInfo> list)
    {
        int max = 0;

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].id > max)
            {
                max = list[i].id;
            }
        }

        return max;
    }

    ////////////////////// Projectile Particle ///////////////////////
    public static List<ParticleProjectile> GetProjectileConfigEditor()
    {
        StreamReader fileconfig = new StreamReader(Directory.GetCurrentDirectory() + "\\Assets\\Resources\\" +
            "Configs\\Particles\\ProjectileBuilderConfig.txt");
        string strConfig = fileconfig.ReadToEnd();
        fileconfig.Close();

        List<ParticleProjectile> listfile = new List<ParticleProjectile>();
        Dictionary<string, object> configs = (Dictionary<string, object>)Json.Deserialize(strConfig);
        // The builder config is a JSON object whose projectile entries sit under the "projectile"
        // key, unlike the particle config, whose root is an array.
        List<object> config = (List<object>)configs["projectile"];
        foreach (object obj in config)
        {
            Dictionary<string, object> particle = (Dictionary<string, object>)obj;

            ParticleProjectile info = new ParticleProjectile();
            info.id = particle["ID"].ToString();                     
            info.name = particle["Name"].ToString();

            if (particle.ContainsKey("Prefab"))
                info.prefab = particle["Prefab"].ToString();
            else
                info.prefab = string.Empty;

            if (particle.ContainsKey("Particle"))
                info.particle = particle["Particle"].ToString();
            else
                info.particle = string.Empty;

            listfile.Add(info);
        }

        return listfile;
    }

    #region importProjectile

    /// <summary>
    /// Appends every entity entry to ListEntityProjectile. Normal, Skill1, Skill2 and Ultimate are
    /// required and read through int.Parse(ToString()), so each may be stored as either a JSON
    /// number or a numeric string.
    /// </summary>
    private static void ImportEntityProjectileConfig()
    {
        string strConfig = CDlcUtility.GetConfig("Configs/Particles/EntityProjectileConfig");
        Dictionary<string, object> configs = (Dictionary<string, object>)Json.Deserialize(strConfig);
        List<object> config = (List<object>)configs["EntityProjectile"];
        foreach (object obj in config)
        {
            Dictionary<string, object> projectile = (Dictionary<string, object>)obj;

            EntityProjectile info = new EntityProjectile();
            info.id = projectile["ID"].ToString();
            info.name = projectile["Name"].ToString();
            info.normal = int.Parse(projectile["Normal"].ToString());
            info.skill1 = int.Parse(projectile["Skill1"].ToString());
            info.skill2 = int.Parse(projectile["Skill2"].ToString());
            info.ultimate = int.Parse(projectile["Ultimate"].ToString());

            ListEntityProjectile.Add(info);
        }
    }  
        
    /// <summary>
    /// Compares IDs as strings. For example, "07" does not match an entry stored as 7. Returns the
    /// cached object itself, or null when no entity matches.
    /// </summary>
    public static EntityProjectile GetEntityProjectile(string id)
    {
        if (ListEntityProjectile.Count == 0 || ListEntityProjectile == null)
        {
            ImportEntityProjectileConfig();
        }

        for (int i = 0; i < ListEntityProjectile.Count; i++)
        {
            if (id == ListEntityProjectile[i].id)
            {
                return ListEntityProjectile[i];
            }
        }

        return null;
    }
    #endregion

    /// <summary>
    /// Reads the raw file into new objects on each call, with the same required keys as
    /// ImportEntityProjectileConfig and without touching ListEntityProjectile.
    /// </summary>
    public static List<EntityProjectile> GetEntityProjectileEditor()
    {
        StreamReader fileconfig = new StreamReader(Directory.GetCurrentDirectory() + "\\Assets\\Resources\\" +
            "Configs\\Particles\\EntityProjectileConfig.txt");

        string strConfig = fileconfig.ReadToEnd();
        fileconfig.Close();

        List<EntityProjectile> listfile = new List<EntityProjectile>();
        Dictionary<string, object> configs = (Dictionary<string, object>)Json.Deserialize(strConfig);
        List<object> config = (List<object>)configs["EntityProjectile"];
        foreach (object obj in config)
        {
            Dictionary<string, object> projectile = (Dictionary<string, object>)obj;

            EntityProjectile info = new EntityProjectile();
            info.id = projectile["ID"].ToString();
            info.name = projectile["Name"].ToString();
            info.normal = int.Parse(projectile["Normal"].ToString());
            info.skill1 = int.Parse(projectile["Skill1"].ToString());
            info.skill2 = int.Parse(projectile["Skill2"].ToString());
            info.ultimate = int.Parse(projectile["Ultimate"].ToString());
            listfile.Add(info);
        }

        return listfile;
    }

    /// <summary>
    /// Resolves a value in two steps. It finds the entity whose ID matches, reads that entity's
    /// field named by skill to get a projectile ID, then returns that projectile's field named by
    /// property. For example, id "5" with skill "Skill1" holding 12 and property "Particle" returns
    /// projectile 12's Particle. It returns string.Empty if any step finds nothing.
    /// </summary>
    public static string GetCurrentProjectile(string id, string skill, string property)
    {
        StreamReader fileconfig = new StreamReader(Directory.GetCurrentDirectory() + "\\Assets\\Resources\\" +
            "Configs\\Particles\\EntityProjectileConfig.txt");

        string strConfig = fileconfig.ReadToEnd();
        fileconfig.Close();

        string projectileid = string.Empty;

        Dictionary<string, object> configs = (Dictionary<string, object>)Json.Deserialize(strConfig);
        List<object> config = (List<object>)configs["EntityProjectile"];
        foreach (object obj in config)
        {
            Dictionary<string, object> projectile = (Dictionary<string, object>)obj;

            if (projectile["ID"].ToString() == id)
            {
                // skill is used directly as a JSON key, such as "Normal" or "Ultimate". If the
                // matched entity lacks that key, this throws KeyNotFoundException.
                projectileid = projectile[skill].ToString();
                break;
            }
        }

        if (projectileid != string.Empty)
        {
            StreamReader fileconfig1 = new StreamReader(Directory.GetCurrentDirectory() + "\\Assets\\Resources\\" +
            "Configs\\Particles\\ProjectileBuilderConfig.txt");

            string strConfig1 = fileconfig1.ReadToEnd();
            fileconfig1.Close();

            Dictionary<string, object> configs1 = (Dictionary<string, object>)Json.Deserialize(strConfig1);
            List<object> config1 = (List<object>)configs1["projectile"];
            foreach (object obj in config1)
            {
                Dictionary<string, object> projectile = (Dictionary<string, object>)obj;

                // A projectile that matches but lacks the property is skipped rather than ending
                // the search.
                if (projectile["ID"].ToString() == projectileid && projectile.ContainsKey(property))
                {
                    return projectile[property].ToString();
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Sets or adds the Particle field on every builder entry whose numeric ID equals projectileid,
    /// then rewrites the whole file. With no match, the file is still rewritten from the parsed
    /// tree. projectileid must be a valid integer or int.Parse throws.
    /// </summary>
    public static void AddParticleToProjectile(string projectileid, string particle)
    {
        StreamReader fileconfig = new StreamReader(Directory.GetCurrentDirectory() + "\\Assets\\Resources\\" +
            "Configs\\Particles\\ProjectileBuilderConfig.txt");
        string strConfig = fileconfig.ReadToEnd();
        fileconfig.Close();

        Dictionary<string, object> configs = (Dictionary<string, object>)Json.Deserialize(strConfig);
        List<object> config = (List<object>)configs["projectile"];
        foreach (object obj in config)
        {
            Dictionary<string, object> projectile = (Dictionary<string, object>)obj;

            // The IDs are compared as integers, so "012" and 12 count as the same projectile.
            if (int.Parse(projectile["ID"].ToString()) == int.Parse(projectileid))
            {
                if (projectile.ContainsKey("Particle"))
                    projectile["Particle"] = particle;
                else projectile.Add("Particle", particle);
            }
        }

        // The file is fully rewritten from the serialized tree. This only happens after reading
        // has finished and the reader has been closed.
        StreamWriter fileconfigwriter = new StreamWriter(Directory.GetCurrentDirectory() + "\\Assets\\Resources\\" +
            "Configs\\Particles\\ProjectileBuilderConfig.txt");
        fileconfigwriter.Write(Json.Serialize(configs));
        fileconfigwriter.Close();
    }

    /// <summary>
    /// Stores projectileid under the skill key of the first entity with a matching string ID, then
    /// rewrites the file. The indexer adds the key if the entity lacks it.
    /// </summary>
    public static void AddProjectileToSkill(string entityid, string skill, string projectileid)
    {
        StreamReader fileconfig = new StreamReader(Directory.GetCurrentDirectory() + "\\Assets\\Resources\\" +
            "Configs\\Particles\\EntityProjectileConfig.txt");
        string strConfig = fileconfig.ReadToEnd();
        fileconfig.Close();

        Dictionary<string, object> configs = (Dictionary<string, object>)Json.Deserialize(strConfig);
        List<object> config = (List<object>)configs["EntityProjectile"];
        foreach (object obj in config)
        {
            Dictionary<string, object> projectile = (Dictionary<string, object>)obj;

            if (projectile["ID"].ToString() == entityid)
            {
                // The ID is stored as a JSON string. The importers still read it, because they go
                // through int.Parse(ToString()).
                projectile[skill] = (object)projectileid;
                break;
            }
        }

        StreamWriter fileconfigwriter = new StreamWriter(Directory.GetCurrentDirectory() + "\\Assets\\Resources\\" +
            "Configs\\Particles\\EntityProjectileConfig.txt");
        fileconfigwriter.Write(Json.Serialize(configs));
        fileconfigwriter.Close();
    }

    /// <summary>
    /// Rereads the builder file on each call and returns the largest numeric ID, or 0 when there
    /// are no entries.
    /// </summary>
    public static int GetMaxIdProjectile()
    {
        StreamReader fileconfig = new StreamReader(Directory.GetCurrentDirectory() + "\\Assets\\Resources\\" +
            "Configs\\Particles\\ProjectileBuilderConfig.txt");
        string strConfig = fileconfig.ReadToEnd();
        fileconfig.Close();

        Dictionary<string, object> configs = (Dictionary<string, object>)Json.Deserialize(strConfig);
        List<object> config = (List<object>)configs["projectile"];
        int max = 0;
        foreach (object obj in config)
        {
            Dictionary<string, object> projectile = (Dictionary<string, object>)obj;

            if (int.Parse(projectile["ID"].ToString()) > max)
            {
                max = int.Parse(projectile["ID"].ToString());
            }
        }
        // The zero padding does not change the result, because int.Parse drops leading zeros. For
        // example, max 7 gives "07", which parses back to 7.
        string strID = max.ToString();
        if (max < 100)
            strID = "0" + max.ToString();
        if (max < 10)
            strID = "0" + max.ToString();

        return int.Parse(strID);
    }

    /// <summary>
    /// Appends a new builder entry and rewrites the file. speed is stored as a string, but
    /// ImportProjectileConfig parses it with int.Parse, so it must be an integer string.
    /// </summary>
    public static void AddNewProjectile(string name, string type, string speed, string particle)
    {
        StreamReader fileconfig = new StreamReader(Directory.GetCurrentDirectory() + "\\Assets\\Resources\\" +
            "Configs\\Particles\\ProjectileBuilderConfig.txt");
        string strConfig = fileconfig.ReadToEnd();
        fileconfig.Close();

        Dictionary<string, object> configs = (Dictionary<string, object>)Json.Deserialize(strConfig);
        List<object> config = (List<object>)configs["projectile"];

        Dictionary<string, object> projectile = new Dictionary<string, object>();
        // GetMaxIdProjectile reads the same file again. Nothing has been written yet, so both
        // reads agree. For example, existing IDs 3, 7 and 12 give the new ID 13, stored as a JSON
        // number rather than a string.
        projectile.Add("ID", GetMaxIdProjectile() + 1);
        projectile.Add("Name", name);
        projectile.Add("Type", type);
        projectile.Add("Speed", speed);
        projectile.Add("Particle", particle);

        config.Add(projectile);

        StreamWriter fileconfigwriter = new StreamWriter(Directory.GetCurrentDirectory() + "\\Assets\\Resources\\" +
            "Configs\\Particles\\ProjectileBuilderConfig.txt");
        fileconfigwriter.Write(Json.Serialize(configs));
        fileconfigwriter.Close();
    }

    /// <summary>
    /// Works like AddNewProjectile, but Speed is fixed at "0" and each extraData pair becomes a
    /// top-level field, stored as a string.
    /// </summary>
    public static void AddNewTrajectoryProjectile(string name, string type, string particle, Dictionary<string, object> extraData)
    {
        StreamReader fileconfig = new StreamReader(Directory.GetCurrentDirectory() + "\\Assets\\Resources\\" +
            "Configs\\Particles\\ProjectileBuilderConfig.txt");
        string strConfig = fileconfig.ReadToEnd();
        fileconfig.Close();

        Dictionary<string, object> configs = (Dictionary<string, object>)Json.Deserialize(strConfig);
        List<object> config = (List<object>)configs["projectile"];

        Dictionary<string, object> projectile = new Dictionary<string, object>();
        projectile.Add("ID", GetMaxIdProjectile() + 1);
        projectile.Add("Name", name);
        projectile.Add("Type", type);
        projectile.Add("Speed", "0");
        projectile.Add("Particle", particle);

        // Dictionary.Add throws ArgumentException if an extra key repeats ID, Name, Type, Speed or
        // Particle. The importer reads Trajectory, Height and Duration from these top-level
        // fields.
        foreach (KeyValuePair<string, object> extra in extraData)
        {
            projectile.Add(extra.Key, extra.Value.ToString());
        }

        config.Add(projectile);

        StreamWriter fileconfigwriter = new StreamWriter(Directory.GetCurrentDirectory() + "\\Assets\\Resources\\" +
            "Configs\\Particles\\ProjectileBuilderConfig.txt");
        fileconfigwriter.Write(Json.Serialize(configs));
        fileconfigwriter.Close();
    }

    /// <summary>
    /// Overwrites Type, Speed and Particle on the first entry with this numeric ID and leaves Name
    /// unchanged. The file is rewritten even when no ID matches.
    /// </summary>
    public static void EditProjectile(int id,  string type, string speed, string particle)
    {
        StreamReader fileconfig = new StreamReader(Directory.GetCurrentDirectory() + "\\Assets\\Resources\\" +
            "Configs\\Particles\\ProjectileBuilderConfig.txt");
        string strConfig = fileconfig.ReadToEnd();
        fileconfig.Close();

        Dictionary<string, object> configs = (Dictionary<string, object>)Json.Deserialize(strConfig);
        List<object> config = (List<object>)configs["projectile"];

        foreach (object obj in config)
        {
            Dictionary<string, object> projectile = (Dictionary<string, object>)obj;

            if (id == int.Parse(projectile["ID"].ToString()))
            {
                projectile["Type"] = type;
                projectile["Speed"] = speed;
                projectile["Particle"] = particle;
                break;
            }
        }

        StreamWriter fileconfigwriter = new StreamWriter(Directory.GetCurrentDirectory() + "\\Assets\\Resources\\" +
            "Configs\\Particles\\ProjectileBuilderConfig.txt");
        fileconfigwriter.Write(Json.Serialize(configs));
        fileconfigwriter.Close();
    }

    /// <summary>
    /// Does the same as the overload above, and also copies each extraData pair onto the matched
    /// entry.
    /// </summary>
    public static void EditProjectile(int id, string type, string speed, string particle, Dictionary<string, object> extraData)
    {
        StreamReader fileconfig = new StreamReader(Directory.GetCurrentDirectory() + "\\Assets\\Resources\\" +
            "Configs\\Particles\\ProjectileBuilderConfig.txt");
        string strConfig = fileconfig.ReadToEnd();
        fileconfig.Close();

        Dictionary<string, object> configs = (Dictionary<string, object>)Json.Deserialize(strConfig);
        List<object> config = (List<object>)configs["projectile"];

        foreach (object obj in config)
        {
            Dictionary<string, object> projectile = (Dictionary<string, object>)obj;

            if (id == int.Parse(projectile["ID"].ToString()))
            {
                projectile["Type"] = type;
                projectile["Speed"] = speed;
                projectile["Particle"] = particle;
                // The indexer here overwrites existing keys instead of throwing, unlike the Add
                // calls in AddNewTrajectoryProjectile.
                foreach (KeyValuePair<string, object> extra in extraData)
                {
                    projectile[extra.Key] = extra.Value.ToString();
                }
                break;
            }
        }

        StreamWriter fileconfigwriter = new StreamWriter(Directory.GetCurrentDirectory() + "\\Assets\\Resources\\" +
            "Configs\\Particles\\ProjectileBuilderConfig.txt");
        fileconfigwriter.Write(Json.Serialize(configs));
        fileconfigwriter.Close();
    }

    /// <summary>
    /// Maps skill 0 to 3 onto Normal, Skill1, Skill2 and Ultimate of the entity with this string
    /// ID, and parses the config again on every call. Any other skill value, or an unknown entity,
    /// gives string.Empty.
    /// </summary>
    public static string GetProjectileID(string entityid, int skill)
    {
        string strConfig = CDlcUtility.GetConfig("Configs/Particles/EntityProjectileConfig");
        Dictionary<string, object> configs = (Dictionary<string, object>)Json.Deserialize(strConfig);
        List<object> config = (List<object>)configs["EntityProjectile"];
        string projectileid = string.Empty;
        foreach (object obj in config)
        {
            Dictionary<string, object> projectile = (Dictionary<string, object>)obj;

            if (projectile["ID"].ToString() == entityid)
            {
                // The loop does not stop at a match, so if IDs repeat, the last matching entity's
                // value is returned.
                switch (skill)
                {
                    case 0:
                        projectileid = projectile["Normal"].ToString();
                        break;
                    case 1:
                        projectileid = projectile["Skill1"].ToString();
                        break;
                    case 2:
                        projectileid = projectile["Skill2"].ToString();
                        break;
                    case 3:
                        projectileid = projectile["Ultimate"].ToString();
                        break;
                }
            }
        }

        return projectileid;
    }

    /// <summary>
    /// Appends every builder entry to ListProjectile. ID and Speed are required integers and Type
    /// is required, while Particle, TargetParticle, Extra, the trajectory fields and SoundFX are
    /// optional.
    /// </summary>
    private static void ImportProjectileConfig()
    {
        string strConfig = CDlcUtility.GetConfig("Configs/Particles/ProjectileBuilderConfig");
        Dictionary<string, object> configs = (Dictionary<string, object>)Json.Deserialize(strConfig);
        List<object> config = (List<object>)configs["projectile"];
        foreach (object obj in config)
        {
            Dictionary<string, object> particle = (Dictionary<string, object>)obj;

            ProjectileInfo info = new ProjectileInfo();
            info.id = int.Parse(particle["ID"].ToString());
            info.particle = string.Empty;
            if (particle.ContainsKey("Particle"))
                info.particle = particle["Particle"].ToString();

            if (particle.ContainsKey("TargetParticle"))
                info.targetparticle = particle["TargetParticle"].ToString();
            else
                info.targetparticle = string.Empty;

            // Extra must be a nested JSON object. Its pairs are copied into a new dictionary, so
            // later changes to info.extra do not touch the parsed tree.
            if (particle.ContainsKey("Extra"))
            {
                Dictionary<string, object> extra = particle["Extra"] as Dictionary<string, object>;
                info.extra = new Dictionary<string, object>();
                foreach (KeyValuePair<string, object> pair in extra)
                {
                    info.extra[pair.Key] = pair.Value;
                }
            }
            info.speed = int.Parse(particle["Speed"].ToString());

            // An empty Type leaves info.type at its default. Otherwise Enum.Parse needs an exact,
            // case-sensitive member name or a numeric value, or it throws ArgumentException.
            if (particle["Type"].ToString() != string.Empty)
                info.type = (MOBA.EProjectileFlyType)System.Enum.Parse(typeof(MOBA.EProjectileFlyType), particle["Type"].ToString());

            // Trajectory
            if (info.type == MOBA.EProjectileFlyType.AnimationPath)
            {
                // Trajectory, Height and Duration are read only for AnimationPath projectiles. For
                // any other type these fields keep their defaults even if the config has them.
                if (particle.ContainsKey("Trajectory"))
                {
                    info.tranjectoryType = (JAnimationPath.ETrajectoryType)System.Enum.Parse(
                        typeof(JAnimationPath.ETrajectoryType),
                        particle["Trajectory"].ToString());
                }

                if (particle.ContainsKey("Height"))
                {
                    // float.Parse here uses the current culture, unlike Str2Vector3, so the
                    // decimal separator it accepts depends on the machine's locale.
                    info.trajectoryHeight = float.Parse(particle["Height"].ToString());
                }

                if (particle.ContainsKey("Duration"))
                {
                    info.trajectoryDuration = float.Parse(particle["Duration"].ToString());
                }                
            }

            // Without a SoundFX key, soundFX keeps whatever default ProjectileInfo gives it.
            if (particle.ContainsKey("SoundFX"))
            {
                info.soundFX = particle["SoundFX"].ToString();
            }

            ListProjectile.Add(info);
        }
    }

    /// <summary>
    /// Loads the builder config lazily on the first call, then searches it linearly. Returns the
    /// shared cached object, or null when no entry has this ID.
    /// </summary>
    public static ProjectileInfo GetInfoProjectile(int projectileid)
    {
        if(ListProjectile.Count == 0 || ListProjectile == null)
        {
            ImportProjectileConfig();
        }

        for(int i = 0; i < ListProjectile.Count; i++)
        {
            if(projectileid == ListProjectile[i].id)
            {
                return ListProjectile[i];
            }
        }

        return null;
    }
}
