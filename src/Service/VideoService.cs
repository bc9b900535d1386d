/*
 * Static video export entry point that derives a Video subfolder path under the shared data-access
 * singleton's data folder.
 */
using System.Collections.Generic;
using System.Windows;
using System.IO;
using System.Windows.Threading;
using GalneRio.Model;
using Microsoft.Win32;

namespace GalneRio.Service
{
    public static class VideoService
    {
        public static void ExportVideo(List<Result> results)
        {
            // Path.Combine adds the separator, so DataFolder needs no trailing slash.
            string path = Path.Combine(XMIDataAccessService.Instance.DataFolder, "Video");
        }
    }
}
