/*
 * Loads NGUI atlases by name and keeps them with a reference count. Each atlas is built from a
 * texture, an atlas prefab and a material. AtlasLoad and AtlasLoadBuiltin either add a reference
 * to an existing entry or queue a coroutine on m_Task, so Update has to be called every frame for
 * loads to progress. The coroutine adds three requests to m_Requests, waits until it is idle, and
 * stores a TexInfo only if all three loaded. Unload removes one reference and releases the atlas
 * at zero, while UnloadAll releases every entry whatever its count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Ui/appUIAtlasContainer")]
public class appUIAtlasContainer
{
    /// <summary>
    /// One loaded atlas. Its reference count starts at 1 on construction, counting the load that
    /// created it.
    /// </summary>
    public class TexInfo
    {
        private int m_RefInc;
        private UIAtlas m_Atlas;
        private bool m_IsDontDestroy;
        private sysAssetLoader.LoadedInfo m_TexLoadedInfo;
        private sysAssetLoader.LoadedInfo m_AtlasLoadedInfo;
        private sysAssetLoader.LoadedInfo m_MatLoadedInfo;

        private string m_Key = string.Empty;
        public string key{ get{ return m_Key; } }
        public UIAtlas atlas{ get{ return m_Atlas; } }

        public TexInfo(string key, bool hasText, sysAssetLoader.LoadedInfo texLoadedInfo, sysAssetLoader.LoadedInfo atlasLoadedInfo, sysAssetLoader.LoadedInfo matLoadedInfo, bool dontDestroy)
        {
            // The loaded material is used only for its shader. The atlas gets a new Material
            // instance that carries the loaded texture, and Release later destroys it.
            GameObject obj = atlasLoadedInfo.unityObject as GameObject;
            Material materialObj = matLoadedInfo.unityObject as Material;
            m_Key = key;
            m_RefInc = 1;
            if(obj != null)
            {
                m_Atlas = obj.GetComponent<UIAtlas>();
                if(m_Atlas != null)
                {
                    m_Atlas.spriteMaterial = new Material(materialObj.shader);
                    // The texture and the optional sprite text are looked up in the texture bundle
                    // by key. For example, key "icons" reads the texture "icons" and the text
                    // asset "icons_t".
                    m_Atlas.spriteMaterial.mainTexture = appAsset.loader.LoadObject<Texture2D>(texLoadedInfo, m_Key);
                    if(hasText == true)
                    {
                        TextAsset loadText = appAsset.loader.LoadObject<TextAsset>(texLoadedInfo, m_Key+"_t");
                        if(loadText != null)
                        {
                            NGUIUtil.LoadSpriteData(m_Atlas, new sysJson(loadText.text));
                        }
                    }
                }
            }
            m_IsDontDestroy = dontDestroy;
            // With dontDestroy, the three loaded infos are kept and flagged so they are not
            // dropped automatically, and Release unloads them explicitly. Otherwise no references
            // to them are kept.
            if(m_IsDontDestroy == true)
            {
                m_TexLoadedInfo = texLoadedInfo;
                texLoadedInfo.dontDestroy = true;
                m_AtlasLoadedInfo = atlasLoadedInfo;
                atlasLoadedInfo.dontDestroy = true;
                m_MatLoadedInfo = matLoadedInfo;
                matLoadedInfo.dontDestroy = true;
            }
        }

        public void Release()
        {
            // Clears the key and count, detaches the texture, and destroys the material created in
            // the constructor. Loaded assets are unloaded here only for dontDestroy entries.
            m_Key = string.Empty;
            m_RefInc = 0;
            if(m_Atlas != null)
            {
                if(m_Atlas.spriteMaterial != null)
                {
                    if(m_Atlas.spriteMaterial.mainTexture != null)
                    {
                        m_Atlas.spriteMaterial.mainTexture = null;
                    }
                    UnityEngine.Material.Destroy(m_Atlas.spriteMaterial);
                    m_Atlas.spriteMaterial = null;
                }
                m_Atlas = null;
            }
            if(m_IsDontDestroy == true)
            {
                if(m_TexLoadedInfo != null)
                {
                    sysMonoSingleton<sysAsset>.instance.GetLoader().Unload(m_TexLoadedInfo, true);
                    m_TexLoadedInfo = null;
                }
                if(m_AtlasLoadedInfo != null)
                {
                    sysMonoSingleton<sysAsset>.instance.GetLoader().Unload(m_AtlasLoadedInfo, true);
                    m_AtlasLoadedInfo = null;
                }
                if(m_MatLoadedInfo != null)
                {
                    sysMonoSingleton<sysAsset>.instance.GetLoader().Unload(m_MatLoadedInfo, true);
                    m_MatLoadedInfo = null;
                }
            }
        }

        public void RefInc()
        {
            m_RefInc++;
        }
        public int RefDec()
        {
            // Returns the new count. Unload releases the entry when this reaches 0.
            m_RefInc--;
            return m_RefInc;
        }
    }

    /// <summary>
    /// For example, AtlasLoad("icons") requests "textures/icons", "atlas/texture/icons.prefab" and
    /// "atlas/texture/icons.mat". AtlasLoadBuiltin takes the texture from "atlas/texture/icons.png"
    /// instead.
    /// </summary>
    public const string TEX_PATH = "textures";
    public const string ATLAS_PATH = "atlas/texture";

    private sysTask m_Task = new sysTask();

    /// <summary>
    /// Shared by every load task, keyed by "tex_", "atlas_" or "material_" plus the atlas name. Its
    /// IsBusy covers all pending requests, so a task waits until every outstanding request has
    /// finished, not only its own.
    /// </summary>
    private sysAsset.RequestBuffer m_Requests = new sysAsset.RequestBuffer();
    /// <summary>
    /// Maps an atlas name to its loaded entry. Only complete loads are stored here.
    /// </summary>
    private Dictionary<string, TexInfo> m_Dict = new Dictionary<string, TexInfo>();

    private static appUIAtlasContainer m_Instance = null;
    public static appUIAtlasContainer instance
    {
        get
        {
            return m_Instance;
        }
    }

    /// <summary>
    /// Builds the singleton only once; later calls leave the existing instance as it is.
    /// </summary>
    public static void Create()
    {
        if(m_Instance == null)
        {
            m_Instance = new appUIAtlasContainer();
            m_Instance.Initialize();
        }
    }
    public static void Destroy()
    {
        if(m_Instance != null)
        {
            instance.Release();
            m_Instance = null;
        }
    }
    public static bool HasInstance()
    {
        return (m_Instance != null);
    }

    public void Initialize()
    {
        m_Dict.Clear();
    }
    public void Release()
    {
        // Unloads all requests and empties the map without calling TexInfo.Release on the entries.
        // It also resets the task runner, which drops any queued loads.
        m_Requests.Unload();
        m_Dict.Clear();
        m_Task.Reset();
    }
    public void Update()
    {
        // Drives the queued load coroutines, so no atlas finishes loading unless this is called.
        m_Task.Update();
    }

    public TexInfo GetTexInfo(string loadAtlas)
    {
        TexInfo info = null;
        if(m_Dict.TryGetValue(loadAtlas, out info) == true)
        {
            return info;
        }
        return null;
    }

    public void AtlasLoad(string loadAtlas, bool hasText = true)
    {
        AtlasLoad(loadAtlas, hasText, false);
    }
    /// <summary>
    /// AtlasLoad用：loadAtlas(外から入ってきた画像名)
    /// </summary>
    public void AtlasLoad(string loadAtlas, bool hasText, bool dontDestroy)
    {
        // An already loaded atlas only gains a reference; nothing is downloaded or queued.
        TexInfo info = GetTexInfo(loadAtlas);
        if(info != null)
        {
            info.RefInc();
            return;
        }

        // Download preparation is started before queuing. The builtin variant skips this step.
        appAsset.downloader.DownloadNessesary(loadAtlas, null);
        m_Task.Add(AtlasLoad_Task(loadAtlas, hasText, dontDestroy));
    }
    public void AtlasLoadBuiltin(string loadAtlas)
    {
        TexInfo info = GetTexInfo(loadAtlas);
        if(info != null)
        {
            info.RefInc();
            return;
        }

        m_Task.Add(AtlasLoadBuiltin_Task(loadAtlas));
    }
    /// <summary>
    /// AtlasLoad用：loadAtlas(外から入ってきた画像名)
    /// </summary>
    private IEnumerator AtlasLoad_Task(string loadAtlas, bool hasText, bool dontDestroy)
    {
        // An empty name ends the task without adding an entry.
        if(string.IsNullOrEmpty(loadAtlas) == true)
        {
            yield break;
        }

        // Checked again when the task runs, because the entry may have been added after the task
        // was queued. In that case only the count rises.
        TexInfo info = GetTexInfo(loadAtlas);
        if(info != null)
        {
            info.RefInc();
            yield break;
        }

        // 画像、テキスト、マテリアルを取得
        // 通信から、ロード完了まで待つ
        string texPath = string.Empty;
        string altasPath = string.Empty;
        string materialPath = string.Empty;

        // 通信
        texPath = TEX_PATH + "/" + loadAtlas;
        // The texture goes through Load, while the prefab and material go through
        // BlockLoadBuiltin.
        m_Requests.Add("tex_" + loadAtlas, appAsset.loader.Load(true, texPath));

        altasPath = ATLAS_PATH + "/" + loadAtlas + ".prefab";
        m_Requests.Add("atlas_" + loadAtlas, appAsset.loader.BlockLoadBuiltin(true, altasPath));
        
        materialPath = ATLAS_PATH + "/" + loadAtlas + ".mat";
        m_Requests.Add("material_" + loadAtlas, appAsset.loader.BlockLoadBuiltin(true, materialPath));
        
        while(m_Requests.IsBusy() == true)
        {
            yield return null;
        }

        sysAssetLoader.LoadedInfo loadedTexInfo = null;
        sysAssetLoader.LoadedInfo loadedAtlasInfo = null;
        sysAssetLoader.LoadedInfo loadedMaterialInfo = null;

        loadedTexInfo = m_Requests.GetLoadedInfo("tex_" + loadAtlas);
        loadedAtlasInfo = m_Requests.GetLoadedInfo("atlas_" + loadAtlas);
        loadedMaterialInfo = m_Requests.GetLoadedInfo("material_" + loadAtlas);

        // 情報を保持する
        if(loadedTexInfo != null && loadedAtlasInfo != null && loadedMaterialInfo != null)
        {
            m_Dict.Add(loadAtlas, new TexInfo(loadAtlas, hasText, loadedTexInfo, loadedAtlasInfo, loadedMaterialInfo, dontDestroy));
        }

        // The atlas and material requests are dropped once the entry is built. The texture request
        // stays until Unload or UnloadAll removes "tex_" plus the name.
        m_Requests.Remove("atlas_" + loadAtlas);
        m_Requests.Remove("material_" + loadAtlas);
    }

    /// <summary>
    /// AtlasLoadBuiltin用：loadAtlas(外から入ってきた画像名)
    /// </summary>
    private IEnumerator AtlasLoadBuiltin_Task(string loadAtlas)
    {
        if(string.IsNullOrEmpty(loadAtlas) == true)
        {
            yield break;
        }

        TexInfo info = GetTexInfo(loadAtlas);
        if(info != null)
        {
            info.RefInc();
            yield break;
        }

        // 画像、テキスト、マテリアルを取得
        // 通信から、ロード完了まで待つ
        string texPath = string.Empty;
        string altasPath = string.Empty;
        string materialPath = string.Empty;

        // 通信
        texPath = ATLAS_PATH + "/" + loadAtlas + ".png";
        // Unlike AtlasLoad, all three assets, the texture included, come from the builtin path.
        m_Requests.Add("tex_" + loadAtlas, appAsset.loader.BlockLoadBuiltin(true, texPath));

        altasPath = ATLAS_PATH + "/" + loadAtlas + ".prefab";
        m_Requests.Add("atlas_" + loadAtlas, appAsset.loader.BlockLoadBuiltin(true, altasPath));
        
        materialPath = ATLAS_PATH + "/" + loadAtlas + ".mat";
        m_Requests.Add("material_" + loadAtlas, appAsset.loader.BlockLoadBuiltin(true, materialPath));
        
        while(m_Requests.IsBusy() == true)
        {
            yield return null;
        }

        sysAssetLoader.LoadedInfo loadedTexInfo = null;
        sysAssetLoader.LoadedInfo loadedAtlasInfo = null;
        sysAssetLoader.LoadedInfo loadedMaterialInfo = null;

        loadedTexInfo = m_Requests.GetLoadedInfo("tex_" + loadAtlas);
        loadedAtlasInfo = m_Requests.GetLoadedInfo("atlas_" + loadAtlas);
        loadedMaterialInfo = m_Requests.GetLoadedInfo("material_" + loadAtlas);

        // 情報を保持する
        if(loadedTexInfo != null && loadedAtlasInfo != null && loadedMaterialInfo != null)
        {
            // Builtin atlases never read sprite text and never use dontDestroy.
            m_Dict.Add(loadAtlas, new TexInfo(loadAtlas, false, loadedTexInfo, loadedAtlasInfo, loadedMaterialInfo, false));
        }

        m_Requests.Remove("atlas_" + loadAtlas);
        m_Requests.Remove("material_" + loadAtlas);
    }

    /// <summary>
    /// 読み込んだアトラスの解放
    /// ※AtlasLoad利用時のみ
    /// </summary>
    public void Unload(string loadedAtlas)
    {
        // An empty or unknown name is ignored. Otherwise the count drops by one, and at zero the
        // entry is released, removed from the map, and its texture request removed.
        if(string.IsNullOrEmpty(loadedAtlas) == true)
        {
            return;
        }
        if(m_Dict.ContainsKey(loadedAtlas) == false)
        {
            return;
        }
        TexInfo info = null;
        if(m_Dict.TryGetValue(loadedAtlas, out info) == true)
        {
            if(info.RefDec() == 0)
            {
                info.Release();
                m_Dict.Remove(loadedAtlas);
                m_Requests.Remove("tex_"+loadedAtlas);
            }
        }
    }
    /// <summary>
    /// 読み込んだアトラスの解放
    /// ※AtlasLoad利用時のみ
    /// </summary>
    public void Unload(string[] loadedAtlasTbl)
    {
        // A null or empty array does nothing. Each name is passed to the single-name Unload, so a
        // name listed twice loses two references.
        if(loadedAtlasTbl == null)          { return; }
        if(loadedAtlasTbl.Length <= 0)      { return; }
        for(int i = 0; i < loadedAtlasTbl.Length; ++i)
        {
            Unload(loadedAtlasTbl[i]);
        }
    }
    /// <summary>
    /// 画像情報の全破棄
    /// </summary>
    public void UnloadAll()
    {
        // Counts are ignored here. Each entry has all three of its request keys removed and is
        // released, and then the map is cleared.
        if(m_Dict != null && m_Dict.Count > 0)
        {
            foreach(KeyValuePair<string, TexInfo> loadedAtlas in m_Dict)
            {
                TexInfo info = loadedAtlas.Value;
                m_Requests.Remove("tex_"+info.key);
                m_Requests.Remove("atlas_"+info.key);
                m_Requests.Remove("material_"+info.key);
                info.Release();
            }
            m_Dict.Clear();
        }
    }
    public bool IsBusy()
    {
        // True while any queued load coroutine has not finished.
        return m_Task.isBusy;
    }
}
