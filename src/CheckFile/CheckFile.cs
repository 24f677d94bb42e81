/*
 * Reports whether device storage holds a file whose path contains ExtraAdsFileName, scanning once
 * and caching the answer in static fields. The first read of AdsFileExist checks the files
 * directly in /sdcard, then the files in each immediate subfolder of /storage. It stops at the
 * first hit, and later reads return the stored result.
 */
using System;
using System.IO;
using UnityEngine;

namespace CheckFile
{
    public class CheckFile
    {
        public const string ADV_FILE_FOLDER = "/sdcard";
        public const string STORAGE_FOLDER = "/storage";
        /// <summary>
        /// Read only during the first scan, so changing it afterwards has no effect.
        /// </summary>
        public static string ExtraAdsFileName = "test123";

        static private bool _tryToGetAdsFile;
        static private bool _adsFileExist;

        public static bool AdsFileExist
        {
            get
            {
                if(!_tryToGetAdsFile)
                {
                    // Set before scanning, so even if the scan throws, later reads return the
                    // stored result without scanning again.
                    _tryToGetAdsFile = true;
                    if (Directory.Exists(ADV_FILE_FOLDER))
                    {
                        string[] filePaths = Directory.GetFiles(ADV_FILE_FOLDER);

                        foreach (var path in filePaths)
                        {
                            // This is a substring test on the full path, so a match anywhere in
                            // the path counts.
                            if (path.Contains(ExtraAdsFileName))
                            {
                                _adsFileExist = true;
                                return _adsFileExist;
                            }
                        }
                    }

                    if (Directory.Exists(STORAGE_FOLDER))
                    {
                        var direcoryPaths = Directory.GetDirectories(STORAGE_FOLDER);
                        foreach (var dirPath in direcoryPaths)
                        {
                            try
                            {
                                string[] filePaths = Directory.GetFiles(dirPath);

                                foreach (var path in filePaths)
                                {
                                    if (path.Contains(ExtraAdsFileName))
                                    {
                                        _adsFileExist = true;
                                        return _adsFileExist;
                                    }
                                }
                            }
                            catch (System.UnauthorizedAccessException x)
                            {
                                // A folder that denies access is skipped, and the scan moves on to
                                // the next one.
                                System.Console.WriteLine(x);
                            }
                        }
                    }
                }

                return _adsFileExist;
            }
        }
    }
}
