// Stand-in for the maker's web upload services. The services and their limits are read from
// WebServices/Services.xml shipped beside the program (004_Briradex/data). An upload copies the
// movie into a folder standing for the service, WebServices\<id>\ in the per-user data folder
// (StandInStore), and answers the file:// address where it now is; a file over the service's
// size limit or the user's free space there is refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PbCore;
using Poolbar.DataSource.WebData;

namespace Briradex.Stubs
{
    public class WebService : IServicesInfo, IUserInfo
    {
        public string ServiceId { get; set; }
        public IList<string> ContentType { get; set; }
        public uint MaxDuration { get; set; }
        public double MaxSize { get; set; }
        public int MaxWidth { get; set; }
        public int MaxHeight { get; set; }
        public double MaxStorage { get; set; }
        public bool Supports3D { get; set; }

        public string Folder
        {
            get { return StandInStore.PathOf(Path.Combine("WebServices", ServiceId)); }
        }

        public double UsedSpace
        {
            get
            {
                return Directory.Exists(Folder) ? new DirectoryInfo(Folder).GetFiles().Sum(f => (double)f.Length) : 0;
            }
        }
    }

    public static class WebServices
    {
        public static string ListFile = Path.Combine(AppContext.BaseDirectory, "WebServices", "Services.xml");

        /// <summary>
        /// The services in the list file; none when it is missing.
        /// </summary>
        public static IList<WebService> All()
        {
            if (!File.Exists(ListFile))
            {
                return new List<WebService>();
            }
            return XDocument.Load(ListFile).Root.Elements("Service").Select(e => new WebService
            {
                ServiceId = (string)e.Attribute("Id"),
                ContentType = ((string)e.Attribute("ContentType")).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries),
                MaxDuration = (uint)e.Attribute("MaxDuration"),
                MaxSize = (double)e.Attribute("MaxSize"),
                MaxWidth = (int)e.Attribute("MaxWidth"),
                MaxHeight = (int)e.Attribute("MaxHeight"),
                MaxStorage = (double)e.Attribute("MaxStorage"),
                Supports3D = (bool)e.Attribute("Supports3D"),
            }).ToList();
        }

        public static WebService Find(string serviceId)
        {
            return All().FirstOrDefault(s => string.Equals(s.ServiceId, serviceId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Puts the file on the service under the title (the file's own name when the title is
        /// empty) and returns its address, or null when the service refuses it.
        /// </summary>
        public static string Upload(WebService service, string title, string filePath)
        {
            long size = new FileInfo(filePath).Length;
            if ((0 < service.MaxSize && size > service.MaxSize)
                || (0 < service.MaxStorage && size > service.MaxStorage - service.UsedSpace))
            {
                return null;
            }
            char[] bad = Path.GetInvalidFileNameChars().Concat("\\/:*?\"<>|").ToArray();
            string name = string.Concat((title ?? string.Empty).Select(c => Array.IndexOf(bad, c) < 0 ? c : '_')).Trim();
            if (0 == name.Length)
            {
                name = Path.GetFileNameWithoutExtension(filePath);
            }
            Directory.CreateDirectory(service.Folder);
            string target = Path.Combine(service.Folder, name + Path.GetExtension(filePath));
            for (int n = 2; File.Exists(target); n++)
            {
                target = Path.Combine(service.Folder, name + " (" + n + ")" + Path.GetExtension(filePath));
            }
            File.Copy(filePath, target);
            return new Uri(target).AbsoluteUri;
        }
    }
}
