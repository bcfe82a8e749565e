/*
 * Loads every asset bundle listed in the platform's build manifest at startup and keeps each one
 * by name for later asset lookups. Start queues LoadAllRes on TaskManager. It runs LoadManifest as
 * a nested coroutine to read the AssetBundleManifest, then queues one LoadRes task per bundle.
 * Each LoadRes that gets past its argument check calls CalacLoadCount whether or not its bundle
 * loads, and isLoadAllRes turns true when that count reaches the manifest total. Init creates
 * ResStore and the path root, so it has to run before the first bundle is stored. The Load*
 * getters return null until the bundle with their fixed name is present.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
 * 资源管理器
 * 负责全部资源的加载以保存
 */
public class ResManager : UnitySingleton<ResManager>, IManager
{
    //所有资源的信息
    //Unity3D 打包系统会生成一个总的清单
    private AssetBundleManifest ResManifest;
    /// <summary>
    /// Set only after the manifest has been read; together with ResManifest it stops LoadManifest
    /// from loading twice.
    /// </summary>
    private bool bManifestLoad;
    /// <summary>
    /// Counts bundles whose download or AssetBundle extraction failed; it is only ever increased.
    /// </summary>
    private int nResLoadError;

    private string szResoucePathRoot = string.Empty;    //资源的根路径

    //加载游戏过程中的统计
    private int nAllResCount;   //游戏内所有资源总包的数量
    private int nLoadCount;     //已经加载的资源包数量
    private bool bLoadFinsh;    //资源包是否全部加载完成

    //保存游戏过程资源造型包索引
    //键：造型资源的包的名称，正常情况下直接使用AssetBundleManifest中的信息
    //值：加载好的造型资源(AssetBundle) 
    Dictionary<string, AssetBundle> ResStore;

	// Use this for initialization
    void Start()
    {
        //保存每次加载的任务
		//只要push任务进去run方法就会被执行
        UnitySingleton<TaskManager>.Instance.PushTask(LoadAllRes());
	}

    public bool Init()
    {
        DontDestroyOnLoad(this);
        ResStore = new Dictionary<string, AssetBundle>();

        // All platform paths below are built on Application.dataPath.
        szResoucePathRoot = Application.dataPath;
        bManifestLoad = false;

        return true;
    }

    public bool isLoadAllRes()
    {
        return bLoadFinsh;
    }

    //得到每个平台打包出来的总文件包
    private string GetManifestPath()
    {
        string szPath = szResoucePathRoot;

        if (Application.platform == RuntimePlatform.Android)
        {
            //打包后的路径
            szPath = "jar:file://" + szResoucePathRoot + "!/assets/Android/Android";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            szPath += "/Raw/iOS/iOS";
            szPath = "file:///" + szPath;
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            //如果是PC端
            szPath += "/StreamingAssets/Windows/Windows";
        }
        else if (Application.platform == RuntimePlatform.OSXEditor ||
            Application.platform == RuntimePlatform.WindowsEditor)
        {
            //打包后的路径
            szPath += "/StreamingAssets/Editor/Editor";
        }

        return szPath;
    }

    //得到每个平台打包出来的总文件包
    private string GetReouceRoot()
    {
        // Same layout as GetManifestPath but stopping at the folder, so LoadAllRes can append each
        // bundle name.
        string szPath = szResoucePathRoot;

        if (Application.platform == RuntimePlatform.Android)
        {
            //打包后的路径
            szPath = "jar:file://" + szResoucePathRoot + "!/assets/Android/";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            szPath += "/Raw/iOS/";
            szPath = "file:///" + szPath;
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            //如果是PC端
            szPath += "/StreamingAssets/Windows/";
        }
        else if (Application.platform == RuntimePlatform.OSXEditor ||
            Application.platform == RuntimePlatform.WindowsEditor)
        {
            //打包后的路径
            szPath += "/StreamingAssets/Editor/";
        }

        return szPath;
    }

    //资源加载相关：加载总的Manifest <协程>
    private IEnumerator LoadManifest()
    {
        if (bManifestLoad || ResManifest != null)
        {
            yield break;
        }

        string szPath = GetManifestPath();
        //资源路径的合法性处理：处理Editor模式下找不到资源的问题
        if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor)
        {
            // GetManifestPath leaves editor paths as plain file paths, and WWW needs them as file
            // URLs.
            szPath = "file:///" + szPath;
        }

        //从工程的Streaming路径加载ManisFest
        WWW onlineManisest = new WWW(szPath);
        //便携式游戏设备android中从路径加载
        yield return onlineManisest;
        // On any error ResManifest stays null, so LoadAllRes stops without queuing bundle loads.
        if (onlineManisest == null || !string.IsNullOrEmpty(onlineManisest.error)) 
        {
            if (onlineManisest != null)
            {
                Debug.LogError("Manifest Load Error:" + onlineManisest.error);
                onlineManisest.Dispose();
            }
            yield break;
        }

        AssetBundle AbManifest = onlineManisest.assetBundle;

        if (AbManifest == null)
        {
            Debug.LogError("Manifest Asset Bundle Error! ");
            onlineManisest.Dispose();
            yield break;
        }

        //从包中加载Manifest资源的包体信息
        ResManifest = AbManifest.LoadAsset("AssetBundleManifest") as AssetBundleManifest;
        if (ResManifest == null)
        {
            // Unload(false) frees the manifest bundle but keeps the loaded AssetBundleManifest
            // object usable.
            onlineManisest.assetBundle.Unload(false);
            onlineManisest.Dispose();
            Debug.LogError("Manifest Load fail !");
            yield break;
        }

        //释放信息包
        onlineManisest.assetBundle.Unload(false);
        onlineManisest.Dispose();

        bManifestLoad = true;

        yield break;
    }

    //一键加载所有资源包体（造型）
    private IEnumerator LoadAllRes()
    {
        //如果没有资源信息则先加载资源信息
        if (ResManifest == null)
        {
            // Waits for the nested coroutine to finish. A null manifest afterwards means loading
            // failed, so no tasks are queued and bLoadFinsh stays false.
            yield return StartCoroutine(LoadManifest());
            if (ResManifest == null)
            {
                yield break;
            }
        }

        //所有的子资源包的清单
        string[] AssetBundles = ResManifest.GetAllAssetBundles();
        string szPath = GetReouceRoot();
        // CalacLoadCount compares against this total to decide when loading is complete.
        nAllResCount = AssetBundles.Length;
        // With no bundles listed there is nothing to wait for.
        if (nAllResCount == 0)
        {
            bLoadFinsh = true;
        }
        for (int i = 0; i < AssetBundles.Length; i++)
        {
            //向pipeline管道推好任务信息后，pipline管道会自动进行每帧任务信息的处理
            UnitySingleton<TaskManager>.Instance.PushTask(LoadRes(AssetBundles[i], szPath + AssetBundles[i]));
        }
    }

    //加载子资源(每一个资源包都会调用)
    private IEnumerator LoadRes(string szName, string szPath)
    {
        if (string.IsNullOrEmpty(szName) || string.IsNullOrEmpty(szPath))
        {
            Debug.LogError("fun LoadRes Error: ResName or path is null");
            yield break;
        }

        //资源路径的合法性处理：处理Editor模式下找不到资源的问题
        if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor)
        {
            szPath = "file:///" + szPath;
        }
        WWW onlineRes = new WWW(szPath);
        //等待资源包加载完成
        yield return onlineRes;
        if (onlineRes == null || !string.IsNullOrEmpty(onlineRes.error)) 
        {
            string szError = "fun LoadRes Error : www Error :";
			nResLoadError++;
            if (onlineRes != null)
            {
                szError += onlineRes.error;
                onlineRes.Dispose();
            }
            else
            {
                szError += "  path = " + szPath;
            }
            Debug.LogError(szError);
            // Failed downloads still count toward progress, so completion can be reached after a
            // failure.
            CalacLoadCount();
            yield break;
        }

        AssetBundle abRes = onlineRes.assetBundle;

        if (abRes == null)
        {
            Debug.LogError("fun LoadRes Error : Asset Buldle is null");
            onlineRes.Dispose();
			nResLoadError++;
            CalacLoadCount();
            yield break;
        }

        //释放加载信息
        onlineRes.Dispose();

        // A duplicate name is logged and counted, but the second bundle is not stored.
        if (ResStore.ContainsKey(szName))
        {
            Debug.LogError("fun LoadRes Error : Asset Buldle has same name");
            CalacLoadCount();
            yield break;
        }
        //计算加载进度
        CalacLoadCount();
        //保存资源的包
        ResStore.Add(szName, abRes);
        yield break;
    }

    private void CalacLoadCount()
    {
        nLoadCount++;
        // Completion means every bundle was tried, not that all succeeded. For example, with 5
        // bundles and 1 error, the fifth call still sets bLoadFinsh, and nResLoadError holds 1.
        if (nLoadCount == nAllResCount && !bLoadFinsh)
        {
            bLoadFinsh = true;
        }
    }

    //加载通用 UI道具造型包
    public GameObject LoadUI(string szName)
    {
        //未加载时此时无效
        if (ResStore == null || !ResStore.ContainsKey("ui"))
        {
            // The as cast also yields null when the named asset is missing from the bundle or has
            // another type; the getters below follow the same pattern.
            return null;
        }
        else
        {
            return ResStore["ui"].LoadAsset(szName) as GameObject;
        }
    }



    //加载通用 模型道具造型包szName：包体中的预制资源名称
    public GameObject LoadModel(string szName)
    {
        //未加载时此时无效
        if (ResStore == null || !ResStore.ContainsKey("model"))
        {
            return null;
        }
        else
        {
            return ResStore["model"].LoadAsset(szName) as GameObject;
        }
    }

    //加载通用 图片道具造型包szName：包体中的预制资源名称
    public Texture2D LoadTexture(string szName)
    {
        //未加载时此时无效
        if (ResStore == null || !ResStore.ContainsKey("texture"))
        {
            return null;
        }
        else
        {
            return ResStore["texture"].LoadAsset(szName) as Texture2D;
        }
    }

    //加载通用 材质体造型包szName：包体中的预制资源名称
    public Material LoadMat(string szMatName)
    {
        //未加载时此时无效
        if (ResStore == null || !ResStore.ContainsKey("mat"))
        {
            return null;
        }
        else
        {
            return ResStore["mat"].LoadAsset(szMatName) as Material;
        }
    }

    //加载通用 XML表格造型包
    public TextAsset LoadXml(string szXmlName)
    {
        // Same lookup as the others, against the bundle named "xml".
        if (ResStore == null || !ResStore.ContainsKey("xml"))
        {
            return null;
        }
        else
        {
            return ResStore["xml"].LoadAsset(szXmlName) as TextAsset;
        }
    }

    //加载预制动画造型包预制分开 
    public GameObject LoadAnimationPrefab(string szXmlName)
    {
        if (ResStore == null || !ResStore.ContainsKey("animationperfabes"))
        {
            return null;
        }
        else
        {
            return ResStore["animationperfabes"].LoadAsset(szXmlName) as GameObject;
        }
    }

    //加载音效配置表（音频资源包）
    public AudioClip LoadAudio(string szAudio)
    {
        //未加载时此时无效
        if (ResStore == null || !ResStore.ContainsKey("audio"))
        {
            return null;
        }
        else
        {
            return ResStore["audio"].LoadAsset(szAudio) as AudioClip;
        }
    }
}
