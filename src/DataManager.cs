/*
 * Loads and caches the app's content: JSON text, images and raw bytes. The path properties choose
 * between Resources-relative prefixes and remote base paths by m_IsLocalLoad, and between Android
 * and other platforms for the disk cache. Every public loader starts a coroutine on the singleton,
 * so Awake must have run first. Images are read from the disk cache when present; otherwise they
 * are downloaded, their bytes are written to the cache, and a Sprite is built for the callback.
 * Parsed JSON records are grouped by Type, or nested as Type, then Title, then SubID.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class DataManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake. Every coroutine launcher and path property dereferences it, so calling
    /// any of them earlier throws.
    /// </summary>
    public static DataManager instance = null;
    /// <summary>
    /// Each category dictionary maps a record's Type to its records, filled by
    /// StringToDrawerDataList.
    /// </summary>
    public static Dictionary<string, List<TrueVideoData>> s_TrueVideoDataDic = new Dictionary<string, List<TrueVideoData>>();
    public static Dictionary<string, List<ListenData>> s_ListenDataDic = new Dictionary<string, List<ListenData>>();
    public static Dictionary<string, List<SingData>> s_SingDataDic = new Dictionary<string, List<SingData>>();
    public static Dictionary<string, List<ExamData>> s_ExamDataDic = new Dictionary<string, List<ExamData>>();
    public static Dictionary<string, List<TeachingData>> s_TeachingDataDic = new Dictionary<string, List<TeachingData>>();
    public static Dictionary<string, List<TheoryData>> s_TheoryDataDic = new Dictionary<string, List<TheoryData>>();
    /// <summary> 5线抽屉数据字典 </summary>
    public static List<DrawerChild> s_DrawerChildUIList = new List<DrawerChild>();
    /// <summary>
    /// Lookup of Type, then Title, then SubID, then record, rebuilt by CreateDataStruct.
    /// </summary>
    public static Dictionary<string, Dictionary<string, Dictionary<string, TeachingData>>> s_TeachingDataStructDic = new Dictionary<string, Dictionary<string, Dictionary<string, TeachingData>>>();

    /// <summary> 资源下载地址拼接，Json文件 </summary>
    public static string JsonFilePath
    { get { if (instance.m_IsLocalLoad) { return "LocalResources/Json/"; } return "https://storage.example/Jsons/Clairaudience/"; } }
    /// <summary> 资源下载地址拼接，视频文件 </summary>
    public static string VideoFilePath
    { get { if (instance.m_IsLocalLoad) { return "LocalResources/MP4/"; } return "https://storage.example/Mp4s/Clairaudience/"; } }
    /// <summary> 资源下载地址拼接，音频文件 </summary>
    public static string AudioFilePath
    { get { if (instance.m_IsLocalLoad) { return "LocalResources/MP3/"; } return "https://storage.example/Mp3s/Clairaudience/"; } }
    /// <summary> 资源下载地址拼接，图片文件 </summary>
    public static string PicturePath
    { get { if (instance.m_IsLocalLoad) { return "LocalResources/Picture/"; } return "https://storage.example/Picture/Clairaudience/"; } }
    /// <summary> 本地缓存图片地址 </summary>
    public static string s_FileSavePath_PC;
    public static string s_FileSavePath_ANDROID;
    /// <summary>
    /// This path has no trailing slash, because CreateFile joins it with Path.Combine. It names the
    /// same folder as FileLoadPath.
    /// </summary>
    public static string FileSavedPath
    { get { if (Application.platform == RuntimePlatform.Android) { return s_FileSavePath_ANDROID; } return s_FileSavePath_PC; } }
    /// <summary> 本地文件加载路径 </summary>
    public static string s_FileLoadPath_PC;
    public static string s_FileLoadPath_ANDROID;
    /// <summary>
    /// This path ends in a slash because callers append the file name directly. That is how a file
    /// cached through FileSavedPath is found again here.
    /// </summary>
    public static string FileLoadPath
    { get { if (Application.platform == RuntimePlatform.Android) { return s_FileLoadPath_ANDROID; } return s_FileLoadPath_PC; } }

    /// <summary>
    /// When true, text and images come from Resources.Load using the relative prefixes; when false,
    /// they come from the remote base paths.
    /// </summary>
    public bool m_IsLocalLoad = false;

    void Awake()
    {
        instance = this;
        s_FileSavePath_PC = Application.streamingAssetsPath;
        s_FileSavePath_ANDROID = Application.persistentDataPath;
        s_FileLoadPath_PC = Application.streamingAssetsPath + "/";
        s_FileLoadPath_ANDROID = Application.persistentDataPath + "/";
    }

    public static void DownloadFileString(string _fileURL, UnityAction<string> _action)
    {
        instance.StartCoroutine(IDownloadFileString(_fileURL, _action));
    }

    public static void DownloadFileBytes(string _fileURL, UnityAction<float> _progress, UnityAction<byte[]> _action)
    {
        instance.StartCoroutine(IDownloadFileBytes(_fileURL, _progress, _action));
    }

    public static void DownloadImageFile(string _fileName, UnityAction<Sprite> _action)
    {
        instance.StartCoroutine(IDownloadImageFile(_fileName, _action));
    }

    /// <summary>
    /// Polls once per frame and reports downloadProgress on every pass. The bytes go to _action
    /// once the handler is done. On a connection error it stops without calling either callback.
    /// </summary>
    private static IEnumerator IDownloadFileBytes(string _fileURL, UnityAction<float> _progress, UnityAction<byte[]> _action)
    {
        if (string.IsNullOrEmpty(_fileURL)) { yield break; }
        using UnityWebRequest webRequest = UnityWebRequest.Get(_fileURL);
        webRequest.SendWebRequest();
        while (true)
        {
            if (webRequest.result == UnityWebRequest.Result.ConnectionError) { yield break; }
            _progress?.Invoke(webRequest.downloadProgress);
            yield return new WaitForEndOfFrame();
            if (webRequest.downloadHandler.isDone) 
            {
                _action?.Invoke(webRequest.downloadHandler.data);
                yield break;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// In local mode there is no yield, so the callback runs inside StartCoroutine, before
    /// DownloadFileString returns. Remote results arrive on a later frame, and only on success.
    /// </summary>
    private static IEnumerator IDownloadFileString(string _fileURL, UnityAction<string> _action)
    {
        if (string.IsNullOrEmpty(_fileURL)) { yield break; }

        if (!instance.m_IsLocalLoad)
        {
            using UnityWebRequest webRequest = UnityWebRequest.Get(_fileURL);
            webRequest.SendWebRequest();
            while (true)
            {
                if (webRequest.result == UnityWebRequest.Result.ConnectionError) { yield break; }
                if (webRequest.downloadHandler.isDone)
                {
                    _action?.Invoke(webRequest.downloadHandler.text);
                    yield break;
                }
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            // Drops the extension, so "a.json" becomes "a" and "a.b.json" becomes "a.b".
            if (_fileURL.Contains("."))
            {
                _fileURL = _fileURL.Substring(0, _fileURL.LastIndexOf('.'));
            }
            // Resources.Load takes a path relative to a Resources folder without its extension,
            // hence the trimming above.
            var targetAsset = (TextAsset)Resources.Load(_fileURL);
            _action?.Invoke(targetAsset.ToString());
        }
    }

    private static IEnumerator IDownloadImageFile(string _fileName, UnityAction<Sprite> _action)
    {
        if (string.IsNullOrEmpty(_fileName)) { yield break; }

        // The loading notice is also shown in local mode, and nothing in this method closes it.
        // LoadSprite's callback does.
        NoticeManager.Show("图片加载中...", NoticeType.Type_2);

        if (!instance.m_IsLocalLoad)
        {
            using UnityWebRequest webRequest = UnityWebRequestTexture.GetTexture(PicturePath + _fileName);
            webRequest.SendWebRequest();
            while (true)
            {
                // On a connection or protocol error it shows an error notice and stops. _action is
                // never called, so a caller waiting on it waits indefinitely.
                if (webRequest.result == UnityWebRequest.Result.ConnectionError || webRequest.result == UnityWebRequest.Result.ProtocolError)
                {
                    NoticeManager.Show("网络错误，请重试", NoticeType.Type_1);
                    yield break;
                }
                if (webRequest.downloadHandler.isDone)
                {
                    // Writes the raw bytes before the sprite is built. Because the save and load
                    // folders match, the next LoadSprite for this name reads the file instead of
                    // downloading it again.
                    CreateFile(webRequest.downloadHandler.data, _fileName);
                    var texture = DownloadHandlerTexture.GetContent(webRequest);
                    var rect = new Rect(0, 0, texture.width, texture.height);
                    // The sprite covers the whole texture, with a centred pivot and 100 pixels per
                    // unit.
                    var sprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f), 100f);
                    _action?.Invoke(sprite);
                    yield break;
                }
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            // Keeps at most the first two dot-separated parts. "a.png" becomes "a", while both
            // "a.b.png" and "a.b.c.png" become "a.b".
            if (_fileName.Contains("."))
            {
                var nameNode = new List<string>(_fileName.Split('.'));

                if (nameNode.Count > 2)
                {
                    _fileName = nameNode[0] + "." + nameNode[1];
                }
                else
                {
                    _fileName = _fileName.Split('.')[0];
                }
            }
            var targetAsset = Resources.Load<Sprite>(PicturePath + _fileName);
            _action?.Invoke(targetAsset);
        }
    }

    /// <summary>
    /// Empty text leaves _dic untouched. Otherwise the dictionary is emptied and rebuilt, keeping
    /// JSON order within each Type. For example, records typed A, B, A give {A: [1st, 3rd], B:
    /// [2nd]}.
    /// </summary>
    public static void StringToDrawerDataList<T>(string _text, Dictionary<string, List<T>> _dic) where T : GeneralData
    {
        if (string.IsNullOrEmpty(_text)) { return; }

        _dic.Clear();

        var targetList = JsonConvert.DeserializeObject<List<T>>(_text);

        foreach (T data in targetList)
        {
            if (!_dic.ContainsKey(data.Type)) { _dic.Add(data.Type, new List<T>()); }

            foreach (var item in _dic)
            {
                if (item.Key == data.Type) { item.Value.Add(data); }
            }
        }
    }
    /// <summary>
    /// 把JSON解析后的原始数据集转化成按类型划分的字典类型，每一种类型包含的标题字典，每个标题下包含的小标题字典 TeachingData
    /// </summary>
    public static void CreateDataStruct(List<TeachingData> _originalDataList)
    {
        if (_originalDataList == null) { return; }
        s_TeachingDataStructDic.Clear();
        // Each new Type triggers a scan for its titles, and each new title a scan for its SubIDs.
        // The first record with a given Type, Title and SubID is kept and later ones are ignored.
        foreach (var type in _originalDataList)
        {
            if (!s_TeachingDataStructDic.ContainsKey(type.Type))
            {
                s_TeachingDataStructDic.Add(type.Type, new Dictionary<string, Dictionary<string, TeachingData>>());

                foreach (var title in _originalDataList)
                {
                    if (title.Type == type.Type && !s_TeachingDataStructDic[type.Type].ContainsKey(title.Title))
                    {
                        s_TeachingDataStructDic[type.Type].Add(title.Title, new Dictionary<string, TeachingData>());

                        foreach (var subTitle in _originalDataList)
                        {
                            if (subTitle.Type == type.Type && subTitle.Title == title.Title && !s_TeachingDataStructDic[type.Type][subTitle.Title].ContainsKey(subTitle.SubID))
                            {
                                s_TeachingDataStructDic[type.Type][title.Title].Add(subTitle.SubID, subTitle);
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// 从原始数据集中获取指定名称的数据集
    /// </summary>
    public static List<T> GetDataListWithName<T>(List<T> _originalList, string _titleName, string _subIDName = null) where T : GeneralData
    {
        // Returns null for a null list or an empty title, and otherwise a new list, which may be
        // empty. Null entries are skipped.
        if (_originalList == null) { return null; }
        if (string.IsNullOrEmpty(_titleName)) { return null; }

        var targetList = new List<T>();
        var dataList = new List<T>();

        foreach (var data in _originalList)
        {
            if (data == null) { continue; }
            if (data.Title == _titleName)
            {
                targetList.Add(data);
            }
        }

        // With a SubID, the title matches are narrowed further. Asking for title "T" with SubID
        // "2" keeps only records where both match.
        if (!string.IsNullOrEmpty(_subIDName))
        {
            foreach (var data in targetList)
            {
                if (data.SubID == _subIDName)
                {
                    dataList.Add(data);
                }
            }
            return dataList;
        }

        return targetList;
    }
    /// <summary>
    /// 获取某类型集合中包含的标题集合（已去重）
    /// </summary>
    public static List<string> GetTitleNameList<T>(List<T> _dataList) where T : GeneralData
    {
        // Titles keep the order of their first appearance. For example, A, B, A gives [A, B].
        if (_dataList == null) { return null; }
        var nameList = new List<string>();
        foreach (var data in _dataList)
        {
            if (nameList.Contains(data.Title)) { continue; }
            nameList.Add(data.Title);
        }
        return nameList;
    }

    private static bool CheckFileExist(string _fileFullPath) => File.Exists(_fileFullPath);
    /// <summary> 加载本地缓存的图片 </summary>
    public static void LoadSprite(string _fileName, Image _image, bool _isDisplayNow = true)
    {
        if (string.IsNullOrEmpty(_fileName) || _image == null) { return; }

        var fileName = _fileName;

        if (CheckFileExist(FileLoadPath + fileName))
        {
            _image.sprite = LoadExistSprite(FileLoadPath + fileName);
            return;
        }

        DownloadImageFile(fileName, (sprite) =>
        {
            // Closes the loading notice raised by IDownloadImageFile. This runs only after a
            // successful download.
            NoticeManager.Close();
            if (_isDisplayNow) { _image.sprite = sprite; }
        });
    }

    public static void LoadMultiSprite(List<string> _nameList, UnityAction<List<Sprite>> _action)
    {
        instance.StartCoroutine(ILoadMultiSprite(_nameList, _action));
    }

    /// <summary>
    /// Loads images one at a time, and the isLoading flag holds the next name back until the
    /// current one finishes, so sprites line up with _nameList. An empty list returns an empty
    /// result on the first pass. For example, ["a","b"] with only a.png cached adds a at once,
    /// downloads b.png on the next frame, and the frame after that invokes _action with both.
    /// </summary>
    private static IEnumerator ILoadMultiSprite(List<string> _nameList, UnityAction<List<Sprite>> _action)
    {
        int curIndex = 0;
        bool isLoading = false;
        var spriteList = new List<Sprite>();

        while (true)
        {
            if (!isLoading)
            {
                isLoading = true;

                if (spriteList.Count.Equals(_nameList.Count))
                {
                    _action?.Invoke(spriteList);
                    yield break;
                }

                // Unlike LoadSprite, this loader appends ".png" itself, so the names are passed
                // without an extension.
                var fileName = _nameList[curIndex] + ".png";
                
                if (CheckFileExist(FileLoadPath + fileName))
                {
                    var tempSprite = LoadExistSprite(FileLoadPath + fileName);
                    spriteList.Add(tempSprite);
                    isLoading = false;
                    curIndex++;
                }
                else
                {
                    DownloadImageFile(fileName, (sprite) =>
                    {
                        spriteList.Add(sprite);
                        isLoading = false;
                        curIndex++;
                    });
                }
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Expects a full path and returns null if the file is missing. LoadImage resizes the 2×2
    /// placeholder texture to the image's own dimensions.
    /// </summary>
    private static Sprite LoadExistSprite(string _spriteName)
    {
        if (File.Exists(_spriteName))
        {
            var bytes = File.ReadAllBytes(_spriteName);
            var texture = new Texture2D(2, 2);
            texture.LoadImage(bytes);
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
        }
        return null;
    }

    /// <summary>
    /// Overwrites any existing file of the same name. Null data writes nothing.
    /// </summary>
    private static void CreateFile(byte[] _data, string _fileName)
    {
        if (_data == null) { return; }

        FileStream fileStream = new FileInfo(Path.Combine(FileSavedPath, _fileName)).Create();
        fileStream.Write(_data, 0, _data.Length);
        fileStream.Close();
        fileStream.Dispose();
    }
}
