/*
 * Brings the app's downloaded resources up to date with a remote server. startUpdate chains the
 * steps through callbacks: check_install wipes writable resource folders when the bundled
 * "v3/m_v_d" differs from the stored "_inst" marker, check_version fetches and gates on the remote
 * "v3/m_v_d", then diffs the remote and local file lists by md5, and update_list downloads the
 * differing files over parallel chains before saveChangeNewVersionList writes the new list and
 * version. Every text file is stored as space-separated decimal byte values, converted by
 * binToString and stringTobin. Progress and download state live in instance fields, which
 * clearInfo resets before another run.
 */
using HotUpdate;
using System;
using System.Collections.Generic;
using System.IO;

using System.Text;
using Core;
using Core.Resource;

using UnityEngine;
using XHttp;

namespace HotUpdate
{
    /// <summary>
    /// JSON shape read and written with JsonUtility; version_list holds one entry per resource
    /// file.
    /// </summary>
    [Serializable]
    public class VersionList
    {
        public VersionItem[] version_list;
    }

    [Serializable]
    public class VersionItem
    {
        /// <summary>
        /// Relative file path, the key in newVersionList and updateSizeMap; the download URL is
        /// base + n + m.
        /// </summary>
        public string n;
        /// <summary>
        /// File md5; compared case-sensitively against the local entry when diffing, and
        /// case-insensitively against the hash of the downloaded bytes.
        /// </summary>
        public string m;
        /// <summary>
        /// File size in bytes; summed into total_file_size and used as the expected length for
        /// download progress.
        /// </summary>
        public int s;
    }


    public class UpdateMgr : PersistentSingleton<UpdateMgr>
    {

        /// <summary>
        /// Number of download chains update_list starts; each chain issues its next request only
        /// after the previous one finishes.
        /// </summary>
        int DOWN_CHANEL_MAX = 2;
        /// <summary>
        /// next_down stops a chain early when this reaches DOWN_CHANEL_MAX; clearInfo resets it to
        /// 0.
        /// </summary>
        int curent_down_chanel = 0;
        /// <summary>
        /// Starts as the local list keyed by name (set in compare_version_list); each successful
        /// download replaces its entry, and the values are saved as the new local list.
        /// </summary>
        Dictionary<string, VersionItem> newVersionList = new Dictionary<string, VersionItem>();

        /// <summary>
        /// total_file_num stays at the original diff count even when failed files are queued again;
        /// cur_file_num counts successful downloads only.
        /// </summary>
        int total_file_num = 0;
        int cur_file_num = 0;
        long total_file_size = 0;
        long cur_file_size = 0;

        /// <summary>
        /// Shared queue position for all chains; -1 so the first next_down takes index 0.
        /// </summary>
        int down_index = -1;
        List<VersionItem> updateList;

        /// <summary>
        /// Latest downloaded byte count per file name; a retried file overwrites its own entry, so
        /// the sum never counts a file twice.
        /// </summary>
        Dictionary<string, long> updateSizeMap = new Dictionary<string, long>();
        private Action<PROGRESS_TAG, long[]> _onProgressCallBack; //下载进度回调

        /// <summary>
        /// Restores every field to its initial value so startUpdate can run again from a clean
        /// state.
        /// </summary>
        public override void clearInfo()
        {
            curent_down_chanel = 0;
            newVersionList = new Dictionary<string, VersionItem>();

            total_file_num = 0;
            cur_file_num = 0;
            total_file_size = 0;
            cur_file_size = 0;

            down_index = -1;
            updateList = null;

            updateSizeMap = new Dictionary<string, long>();
            _onProgressCallBack = null;
            //csharp version update
            m_v_d_all = string.Empty;
            m_v_d_version = 0;
            m_v_d_md5 = string.Empty;
        }

        string getUrlTimeVersion()
        {
            // Produces "?v=" plus 14 digits of local time, so the request URL changes every
            // second.
            return "?v=" + DateTime.Now.ToString("yyyyMMddHHmmss");
        }


        //========================二进制和字符串转换================================
        string binToString(string binStr)
        {
            // Input like "72 105" becomes bytes 72 and 105, giving "Hi"; byte.Parse throws
            // FormatException on an empty or non-numeric part and OverflowException above 255,
            // which the remote readers catch.
            var spDatas = binStr.Split(' ');
            var memary = new byte[spDatas.Length];
            for (var i = 0; i < spDatas.Length; i++)
            {
                memary[i] = byte.Parse(spDatas[i]);
            }
            return Encoding.ASCII.GetString(memary);
        }

        string stringTobin(string str)
        {
            // Inverse of binToString: "Hi" gives "72 105", with single spaces and no trailing
            // space; an empty string gives an empty result.
            byte[] b = Encoding.ASCII.GetBytes(str);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < b.Length; i++)
            {
                if (i == 0)
                {
                    sb.Append(b[i]);
                }
                else
                {
                    sb.Append(" ");

                    sb.Append(Convert.ToString(b[i]));
                }
            }
            return sb.ToString();
        }

        /**
         * 开始检查资源更新
         */
        public void startUpdate(Action<PROGRESS_TAG, long[]> onProgressCallBack,
                                Action<PROGRESS_TAG> onCompleteCallBack)
        {
            // Kept in a field because every later stage, including retries, reports through it.
            _onProgressCallBack = onProgressCallBack;
            // The stages nest so each starts only after the previous one calls back: install
            // check, then version check, then downloads.
            check_install(() =>
            {
                _onProgressCallBack(PROGRESS_TAG.CheckVersioning, null);
                check_version((needUpdate) =>
                {
                    if (needUpdate)
                    {
                        _onProgressCallBack(PROGRESS_TAG.UpdateListing, null);
                        update_list(() =>
                        {
                            // Saving only after every file is downloaded means the stored version
                            // and list advance only once the update is complete.
                            this.saveChangeNewVersionList();
                            onCompleteCallBack(PROGRESS_TAG.UpdateOk);
                        });
                    }
                    else
                    {
                        XDebug.Log("不需要更新。。。");
                        onCompleteCallBack(PROGRESS_TAG.UpdateOk);
                    }
                });
            });
        }
        /// <summary>
        /// 比较版本的大小版本号，如果localV 小于miniV 返回true 否则返回false
        /// </summary>
        /// <param name="localV">自己的版本号</param>
        /// <param name="miniV">小版本号</param>
        bool compareCSharpVersion(string localV, string miniV)
        {
            XDebug.Log(localV + " ——  " + miniV);
            var localVs = localV.Split('.');
            var miniVs = miniV.Split('.');

            int[] temp_l = new int[4];
            int[] temp_m = new int[4];

            for (int index = 0; index < 4; index++)
            {
                if (localVs.Length > index)
                {
                    temp_l[index] = int.Parse(localVs[index]);
                }
                else
                {
                    temp_l[index] = 0;
                }

                if (miniVs.Length > index)
                {
                    temp_m[index] = int.Parse(miniVs[index]);
                }
                else
                {
                    temp_m[index] = 0;
                }

                if (temp_l[index] < temp_m[index])
                {
                    return true;
                }
                else if (temp_l[index] > temp_m[index])
                {
                    return false;
                }
            }
            return false;
        }

        private void check_install(Action checkCallback)
        {
            // The marker lives in the writable folder, while "v3/m_v_d" is read from the read-only
            // package.
            var instPath = FileUtil.GetWritePath("_inst");
            FileHandleSample.Instance.readFileStringAboutReadOnly("v3/m_v_d", ver =>
                {
                    if (File.Exists(instPath))
                    {
                        FileHandleSample.Instance.readFileStringAboutWrite("_inst", instVer =>
                        {
                            XDebug.Log("版本ver, instVer：" + ver + " - " + instVer);
                            // A case-insensitive mismatch means the installed package changed, so
                            // the resources downloaded for the old one are removed.
                            if (string.Compare(ver, instVer, StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                FileUtil.deleteDirs(AppConst.getSystemType());
                                FileUtil.deleteDirs("leo");
                                FileUtil.deleteDirs("v");
                                FileUtil.deleteDirs("info");
                                FileUtil.deleteDirs("v3");
                                FileUtil.deleteDirs("c347e2f1c99fe32d7eb6c7b4735facd2");


                                // Writing the marker after the deletions makes a later launch of
                                // the same package skip the wipe.
                                FileUtil.Save(ver.ToCharArray(), "_inst");
                            }

                            checkCallback();
                        });
                    }
                    else
                    {
                        // No marker yet counts as a new install: the same folders are cleared and
                        // the marker is created.
                        FileUtil.deleteDirs(AppConst.getSystemType());
                        FileUtil.deleteDirs("leo");
                        FileUtil.deleteDirs("v");
                        FileUtil.deleteDirs("info");
                        FileUtil.deleteDirs("v3");
                        FileUtil.deleteDirs("c347e2f1c99fe32d7eb6c7b4735facd2");

                        FileUtil.Save(ver.ToCharArray(), "_inst");
                        checkCallback();
                    }
                }
            );
        }

        private void check_version(Action<bool> checkCallBack)
        {
            // The remote version is fetched first, because it sets m_v_d_version and m_v_d_md5,
            // which the steps below use.
            this.checkRemoteCsharpVersion(() =>
            {
                StartCoroutine(LocalVersion((l_ver, l_list) =>
                {
                    // Only the version numbers are compared; a missing or malformed local file
                    // gives -1, which differs from any parsed remote version and forces a list
                    // comparison.
                    if (m_v_d_version == l_ver)
                    {
                        checkCallBack(false);
                    }
                    else
                    {
                        remoteVersionList((r_list) =>
                        {
                            updateList = this.compare_version_list(r_list, l_list);
                            // An empty diff reports no update even when the version numbers
                            // differ.
                            if (updateList.Count > 0)
                            {
                                checkCallBack(true);
                            }
                            else
                            {
                                checkCallBack(false);
                            }
                        });
                    }
                }));
            });
        }

        private void update_list(Action updateCallBack)
        {
            // check_version only reports an update when updateList is non-empty, so total_file_num
            // is at least 1 here.
            total_file_num = updateList.Count;
            foreach (var item in updateList)
            {
                total_file_size += item.s;
            }

            XDebug.Log("需要更新，数量:" + total_file_num + "  ，大小：" + total_file_size);

            // Starts independent chains; each success or failure calls next_down again, keeping
            // one request per chain in flight until the queue runs out.
            for (int i = 0; i < DOWN_CHANEL_MAX; i++)
            {
                this.next_down(updateCallBack);
            }
        }

        private void next_down(Action updateCallBack)
        {
            if (curent_down_chanel >= DOWN_CHANEL_MAX)
            {
                return;
            }

            // Both chains advance this one index, so each queue position is taken by one chain
            // only.
            down_index++;

            if (down_index >= updateList.Count)
            {
                XDebug.Log("已经下载完了down_index：" + down_index + "  -  total_file_num：" + total_file_num);
                // Stays on the last file, so a file queued again after it is still reached.
                down_index--;
                return;
            }

            // Reports [completed files, total files] before the request starts; the same array is
            // updated and reported again on success.
            long[] pre = new long[] { cur_file_num, total_file_num };
            _onProgressCallBack(PROGRESS_TAG.UpdateListing, pre);

            var item = updateList[down_index];
            http_down(AppConst.UpdateResUrl, item, () =>
            {
                newVersionList[item.n] = item;
                ++cur_file_num;
                pre[0] = cur_file_num;
                pre[1] = total_file_num;

                _onProgressCallBack(PROGRESS_TAG.UpdateListing, pre);
                // Completion is counted by successes against the original total: with 3 files and
                // one failing once, updateList grows to 4 entries, but the update ends when
                // cur_file_num reaches 3.
                if (cur_file_num == total_file_num)
                {
                    XDebug.Log("全部资源更新完成！");
                    updateCallBack();
                }
                else
                {
                    next_down(updateCallBack);
                }
            }, (DownloadInfo info) =>
            {
                // A failed file is queued again, so the update ends only once every file is saved.
                updateList.Add(item);
                next_down(updateCallBack);
                XDebug.LogError("更新文件失败：" + item.n);
                
            }, (req, currentSize, totalSize) =>
            {
                // Recomputes the overall byte count by summing the latest value for every file
                // seen so far.
                updateSizeMap[item.n] = currentSize;
                cur_file_size = 0;

                foreach (var size in updateSizeMap.Values)
                {
                    cur_file_size = cur_file_size + size;
                }

                long[] progress = new long[] { cur_file_size, total_file_size };
                _onProgressCallBack(PROGRESS_TAG.UpdatePregress, progress);
            });
        }

        /**
         * 比较两个资源列表，返回需要更新的列表
        */
        List<VersionItem> compare_version_list(VersionList r_list, VersionList l_list)
        {
            // Local entries are keyed by name; on duplicate names the last one wins.
            Dictionary<string, VersionItem> valueMap = new Dictionary<string, VersionItem>();
            List<VersionItem> diffList = new List<VersionItem>();
            foreach (var item in l_list.version_list)
            {
                valueMap[item.n] = item;
            }

            foreach (var item in r_list.version_list)
            {
                // A remote file is kept for download when the name is absent locally or its md5
                // differs: local {a:m1}, remote {a:m1, b:m2} gives [b].
                if (valueMap.ContainsKey(item.n) && string.Compare(item.m, valueMap[item.n].m, false) == 0)
                {
                }
                else
                {
                    diffList.Add(item);
                }
            }

            // Makes the local map the base of the new list, so unchanged entries are kept when the
            // list is saved.
            newVersionList = valueMap;
            return diffList;
        }


        /// <summary>
        /// Set from the remote "v3/m_v_d" text split on '|': the middle field is the version
        /// number, the last is the md5 appended to the list URL, and m_v_d_all holds the whole
        /// decoded text to save back.
        /// </summary>
        int m_v_d_version = 0;
        string m_v_d_all = string.Empty;
        string m_v_d_md5 = string.Empty;

        /// <summary>
        /// Coroutine that loads the local version file and file list through WWW; it reports a
        /// version of -1 when the version file is empty or does not split into three fields, and an
        /// empty list when the list file is empty.
        /// </summary>
        private System.Collections.IEnumerator LocalVersion(Action<int, VersionList> callback)
        {
            int temp_l_version = -1;
            VersionList temp_l_list;

            //v3 local version start
            string ver_url = FileUtil.GetWWWFixPath("v3/m_v_d");
            var loader = new WWW(ver_url);
            yield return loader;

            if (loader.text != null && string.Compare(loader.text, string.Empty, StringComparison.OrdinalIgnoreCase) != 0)
            {
                var str = this.binToString(loader.text);
                var values = str.Split('|');
                // A decoded text like "a|5|b" gives version 5; any other field count keeps -1.
                if (values.Length == 3)
                {
                    temp_l_version = int.Parse(values[1]);
                }
            }

            //v3 local version end

            //v3 vjson local list start
            string list_url = FileUtil.GetWWWFixPath("info/vjbin");
            var list_loader = new WWW(list_url);
            yield return list_loader;

            if (list_loader.text != null && string.Compare(list_loader.text, string.Empty, StringComparison.OrdinalIgnoreCase) != 0)
            {
                temp_l_list = JsonUtility.FromJson<VersionList>(this.binToString(list_loader.text));
            }
            else
            {
                temp_l_list = new VersionList();
                temp_l_list.version_list = new VersionItem[] { };
            }

            callback(temp_l_version, temp_l_list);
        }

        void checkRemoteCsharpVersion(Action callback)
        {

            // Declared before assignment so each handler can pass both itself and the other to
            // http_get when it retries.
            Action<string> verOnSuccess = null;
            Action<int> verOnError = null;

            verOnSuccess = (result) =>
            {
                XDebug.Log("最需求低版本：：：：：" + result);

                // A response longer than 500 characters is taken as not a version file, so the
                // request is reported as NotNetwork and sent again.
                if (result.Length > 500)
                {
                    _onProgressCallBack(PROGRESS_TAG.NotNetwork, null);
                    http_get(AppConst.UpdateResUrl, "v3/m_v_d", verOnSuccess, verOnError);
                    return;
                }

                // Decoding throws FormatException or OverflowException on malformed text; each
                // case, like a wrong field count, reports NotNetwork and requests again with no
                // limit on attempts.
                try
                {
                    var str = this.binToString(result);
                    XDebug.Log("最需求低版本22222222：：：：：" + str);
                    var values = str.Split('|');
                    if (values.Length == 3)
                    {
                        m_v_d_all = str;
                        AppConst.miniVersion = values[0];
                        m_v_d_version = int.Parse(values[1]);
                        m_v_d_md5 = values[2];
                    }
                    else
                    {
                        _onProgressCallBack(PROGRESS_TAG.NotNetwork, null);
                        http_get(AppConst.UpdateResUrl, "v3/m_v_d", verOnSuccess, verOnError);
                        return;
                    }
                }
                catch (FormatException)
                {
                    XDebug.LogWarning("格式化错误Unable to parse ");
                    _onProgressCallBack(PROGRESS_TAG.NotNetwork, null);
                    http_get(AppConst.UpdateResUrl, "v3/m_v_d", verOnSuccess, verOnError);
                    return;
                }
                catch (OverflowException)
                {
                    Debug.Log("溢出OverflowException");
                    _onProgressCallBack(PROGRESS_TAG.NotNetwork, null);
                    http_get(AppConst.UpdateResUrl, "v3/m_v_d", verOnSuccess, verOnError);
                    return;
                }

                // These miniVersion values report UploadLua instead of comparing versions;
                // callback is not called on that path, so the update chain stops there.
                if (AppConst.miniVersion == "100")
                {
                    _onProgressCallBack(PROGRESS_TAG.UploadLua, null);
                }
                else if (AppConst.miniVersion == "200")
                {
                    //测试跳包用
                    if (Application.version == "0.0.1")
                    {
                        callback();
                    }
                    else
                    {
                        _onProgressCallBack(PROGRESS_TAG.UploadLua, null);
                    }
                }
                else
                {
                    // The local version is the app version joined with the native bundle version,
                    // e.g. "1.2" and "3" give "1.2.3"; if it is below miniVersion, ReInstall is
                    // reported and the chain stops.
                    if (compareCSharpVersion(Application.version + "." + PersistentSingleton<CallNativeUtil>.Instance.getBundleVersionCore(), AppConst.miniVersion))
                    {
                        _onProgressCallBack(PROGRESS_TAG.ReInstall, null);
                    }
                    else
                    {
                        callback();
                    }
                }
            };

            // Every HTTP error reports NotNetwork and retries the same request with the same
            // handlers.
            verOnError = (error_state) =>
            {
                Debug.Log("m_v_d:::" + error_state);
                _onProgressCallBack(PROGRESS_TAG.NotNetwork, null);
                http_get(AppConst.UpdateResUrl, "v3/m_v_d", verOnSuccess, verOnError);
            };

            http_get(AppConst.UpdateResUrl, "v3/m_v_d", verOnSuccess, verOnError);

        }

        void remoteVersionList(Action<VersionList> callback)
        {
            // The md5 from the version file is appended to the list path, so each version reads
            // its own list file.
            http_get(AppConst.UpdateResUrl, "info/vjbin" + m_v_d_md5, (result_list) =>
            {
                string res = string.Empty;
                try
                {
                    res = this.binToString(result_list);

                }
                catch (FormatException)
                {
                    Debug.Log("vjbin格式化错误Unable to parse ");
                }
                catch (OverflowException)
                {
                    Debug.Log("vjbin溢出OverflowException");
                }
                // An empty decode result covers both a decoding exception and an empty body, since
                // binToString("") throws on the empty part; either way it reports NotNetwork and
                // requests the list again.
                if (res == string.Empty)
                {
                    _onProgressCallBack(PROGRESS_TAG.NotNetwork, null);
                    remoteVersionList(callback);
                    return;
                }
                callback(JsonUtility.FromJson<VersionList>(res));
            }, (error_state) =>
            {
                _onProgressCallBack(PROGRESS_TAG.NotNetwork, null);
                remoteVersionList(callback);
            });
        }

        /**
         * 保存更新后的文件列表
         */
        void saveChangeNewVersionList()
        {
            // Copies the map values into an array because JsonUtility serializes the array field
            // of VersionList.
            VersionList list = new VersionList();
            VersionItem[] newList = new VersionItem[newVersionList.Values.Count];
            int index = 0;
            foreach (var item in newVersionList.Values)
            {
                newList[index] = item;
                ++index;
            }

            list.version_list = newList;
            var str = JsonUtility.ToJson(list);

            // The list is saved before the version file; if the version save does not happen, the
            // stored version stays old and the next run compares the lists again.
            FileUtil.Save(this.stringTobin(str).ToCharArray(), "info/vjbin");
            FileUtil.Save(this.stringTobin(m_v_d_all).ToCharArray(), "v3/m_v_d");
        }

        void http_get(string uri, string filePath, Action<string> onSuccess, Action<int> onError)
        {
            var downLoadInfo = new DownloadInfo();

            downLoadInfo.uri = uri;
            downLoadInfo.filePath = filePath;
            downLoadInfo.url = uri + filePath;

            // The timestamp query is appended only to the requested URL; downLoadInfo keeps the
            // plain URL and path for the error handler, which reads them back from req.userData.
            HttpRequestManager.Instance.Get(downLoadInfo.url + getUrlTimeVersion(),
                (req) =>
                {
                    var memoryStream = new MemoryStream(req.bytes.ToArray());
                    // The body is read as UTF-8 text; for the byte-number files only ASCII digits
                    // and spaces are expected.
                    var sr = new StreamReader(memoryStream, Encoding.UTF8);
                    var content = sr.ReadToEnd();
                    onSuccess(content);
                },
                (req) =>
                {
                    var info = (DownloadInfo) req.userData;

                    XDebug.Log("下载失败" + info.filePath + "   错误状态：" + req.status + " ");
                    onError(req.status);
                }, null, downLoadInfo);
        }

        private static bool isRelativeInsideBase(string relPath)
        {
            // Accepts only relative paths with no drive or scheme colon and no ".." segment, split
            // on either slash: "lua/a.lua" passes, "../a.lua" and "C:a.lua" fail.
            if (string.IsNullOrEmpty(relPath) || Path.IsPathRooted(relPath) || relPath.IndexOf(':') >= 0)
            {
                return false;
            }

            foreach (var part in relPath.Split('/', '\\'))
            {
                if (part == "..")
                {
                    return false;
                }
            }

            return true;
        }

        void http_down(string uri, VersionItem item, Action onSuccess, Action<DownloadInfo> onError,
                       Action<RequestState, long, long> onProgress)
        {
            var downloadInfo = new DownloadInfo();
            downloadInfo.md5 = item.m;
            downloadInfo.uri = uri;
            downloadInfo.filePath = item.n;
            // The server stores each file under its name followed by its md5, so a changed file
            // gets a new URL.
            downloadInfo.url = uri + item.n + item.m;
            downloadInfo.contentSize = item.s;

            HttpRequestManager.Instance.Get(downloadInfo.url + getUrlTimeVersion(),
                (req) =>
                {
                    var info = (DownloadInfo) req.userData;
                    bool res = false;
                    var memoryStream = new MemoryStream();
                    memoryStream.Write(req.bytes.ToArray(), 0, req.bytes.Count);
                    memoryStream.Position = 0;
                    // The bytes are copied into the stream first, so the request buffer can be
                    // cleared before hashing.
                    req.bytes.Clear();
                    //验证文件
                    string valueMd5 = Core.Resource.Utils.Md5(memoryStream);
                    // Removes every occurrence of the md5 from the file path; with n "lua/a.lua"
                    // and m "abc" the path stays "lua/a.lua".
                    var savePath = info.filePath.Replace(info.md5, string.Empty);
                    if (!isRelativeInsideBase(savePath))
                    {
                        Debug.Log("下载文件路径无效:" + info.filePath);
                        memoryStream.Close();
                        onError(info);
                    }
                    else if (string.Compare(valueMd5, info.md5, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Hashing left the position at the end, so it is rewound before the stream
                        // is written to disk.
                        memoryStream.Position = 0;
                        res = FileUtil.Save(memoryStream, savePath);
                        memoryStream.Close();
                        if (res)
                        {
                            onSuccess();
                        }
                        else
                        {
                            onError(info);
                        }
                    }
                    else
                    {
                        Debug.Log("下载文件被破坏:" + info.filePath);
                        onError(info);
                    }
                },
                (req) =>
                {
                    var info = (DownloadInfo) req.userData;
                    Debug.Log("下载失败:" + info.filePath);
                    onError(info);
                },
                (req, down, current, total) =>
                {
                    if (req.wwwResponse != null)
                    {
                        var info = (DownloadInfo) req.userData;
                        var size = (long) (info.contentSize *
                                           req.wwwResponse.progress); // (IOSoptimization:UnityEngine.WWW.progress 设置true 触发DownloadHandler时Content Length 会给0得不到文件大小)
                        // Caps the estimate at the listed size so the sum in updateSizeMap cannot
                        // exceed total_file_size for this file.
                        if (size > info.contentSize)
                        {
                            size = info.contentSize;
                        }

                        onProgress(req, size, info.contentSize);
                    }
                }, downloadInfo);
        }
    }
}
