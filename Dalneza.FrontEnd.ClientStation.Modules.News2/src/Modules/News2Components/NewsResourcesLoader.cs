using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;

namespace Dalneza.FrontEnd.ClientStation.Modules.News2Components
{
    public class NewsResourcesLoader : INewsResourcesLoader, IDisposable
    {

        #region Private Constants

        //Default Resources
        private const string ZipFileName = "NewsResources.rxz";
        /// <summary>
        /// Name of the fallback icon; with SmallIconFormat it becomes "icon_default.png".
        /// </summary>
        private const string Default = "default";

        //Providers Resources
        private const string SourcesFilename = "sources.xml";

        //File name formats
        private const string SmallIconFormat = "icon_{0}.png";

        //News Files
        private const string CssFile = "news2story.css";
        private const string CssReducedFile = "news2storyreduced.css";

        //Loading
        private const string LoadingFile = "loading.htm";
        private const string LoadingImageFilename = "loading.gif";

        #endregion

        #region Private Members

        /// <summary>
        /// Both maps are keyed by the wireid text of provider nodes in sources.xml.
        /// </summary>
        private Dictionary<string, string> _wireIdToImageKey = new Dictionary<string,string>();
        private Dictionary<string, string> _wireIdToDisplayName = new Dictionary<string, string>();
        /// <summary>
        /// Headline icons keyed by wire id, held at 32-bit colour depth.
        /// </summary>
        private ImageList _headlineIconImageList = new ImageList() ;

        #endregion

        #region Public Methods / Properties

        public NewsResourcesLoader()
        {
            _headlineIconImageList.ColorDepth = ColorDepth.Depth32Bit;
            // Stays empty until LoadFiles writes the stylesheet and sets the path.
            CssFilePath = string.Empty;
        }

        public void Load(string dataDirectory, string tempDirectory)
        {
            var zipPath = Path.Combine(dataDirectory, ZipFileName);
            // A missing archive is only logged, and the loader keeps whatever state it had.
            if (!File.Exists(zipPath))
            {
                ClientStation.Log.ErrorFormat("Unable to open the news resources file at [{0}]", zipPath);
                return;
            }

            try
            {
                // Only files directly in the directory are deleted; subdirectories are left alone.
                CleanUpDirectory(tempDirectory);

                // Reset first so that it stays null if sources.xml is absent or loading fails.
                SourcesXml = null;

                var sw = Stopwatch.StartNew();
                LoadFiles(zipPath, tempDirectory);
                sw.Stop();
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown; files and maps filled before the
                // failure remain.
                ClientStation.Log.Error(string.Format("Failed to load resources for news from file [{0}]", zipPath), ex);
            }
        }

        private void LoadFiles(string zipPath, string tempDirectory)
        {
            using (var zipFile = new ICSharpCode.SharpZipLib.Zip.ZipFile(zipPath))
            {
                var cssFileContents = ZipFileHelper.ReadToEnd(zipFile, CssFile);
                var cssReducedFileContents = ZipFileHelper.ReadToEnd(zipFile, CssReducedFile);              
                var LoadingFileContents = ZipFileHelper.ReadToEnd(zipFile, LoadingFile);

                //Remove comments
                var r = new Regex(@"/\*.*\*/");
                cssFileContents = r.Replace(cssFileContents, string.Empty);
                cssReducedFileContents = r.Replace(cssReducedFileContents, string.Empty);

                //Extract the files referenced by urls in the specified css files
                var cssFiles = new Dictionary<string, string>();
                // Both stylesheets share cssFiles, so a file referenced by both is extracted only
                // once.
                cssFileContents = ResolveFiles(cssFileContents, zipFile, tempDirectory, cssFiles);
                cssReducedFileContents = ResolveFiles(cssReducedFileContents, zipFile, tempDirectory, cssFiles);

                CssFilePath = Path.Combine(tempDirectory, Path.GetFileName(CssFile));
                // The writer appends, and the file starts empty only because Load's
                // CleanUpDirectory deleted the earlier copy.
                using (var streamCss = new StreamWriter(CssFilePath, true))
                {
                    streamCss.Write(cssFileContents);
                }

                // The loading page gets the same stylesheet link that GetStory adds to stories.
                LoadingFileContents = AddCSSFile(LoadingFileContents, CssFilePath);
                LoadingFilePath = Path.Combine(tempDirectory, Path.GetFileName(LoadingFile));
                using (var streamLoading = new StreamWriter(LoadingFilePath, true))
                {
                    streamLoading.Write(LoadingFileContents);
                }

                //Load the providers file
                var xmlDoc = ZipFileHelper.LoadXmlDocument(zipFile, SourcesFilename);
                // A null document skips all provider data, leaving the display-name and icon maps
                // as they were.
                if (xmlDoc != null)
                {
                    SourcesXml = xmlDoc.OuterXml;
                    XmlNodeList nodeList = xmlDoc.GetElementsByTagName("node");
                    foreach (XmlNode node in nodeList)
                    {
                        var nodeItems = new Dictionary<string, string>();
                        foreach (XmlNode nodeItem in node.ChildNodes)
                        {
                            // Child elements are keyed by tag name, so a repeated tag keeps only
                            // its last text.
                            nodeItems[nodeItem.Name] = nodeItem.InnerText;
                        }

                        string wireId;
                        string displayName;
                        // A provider needs both wireid and name to be recorded; image is optional.
                        if (nodeItems.TryGetValue("wireid", out wireId) && nodeItems.TryGetValue("name", out displayName))
                        {
                            _wireIdToDisplayName[wireId] = displayName;
                            string imageKey;
                            if (nodeItems.TryGetValue("image", out imageKey))
                            {
                                _wireIdToImageKey[wireId] = imageKey;

                                // The icon file is named from the image key, for example image
                                // "abc" gives "icon_abc.png", but it is stored in the list under
                                // the wire id.
                                var img = ZipFileHelper.GetImage(zipFile, string.Format(SmallIconFormat, imageKey));
                                if (img != null)
                                {
                                    _headlineIconImageList.Images.Add(wireId, img);
                                }
                            }
                        }
                    }
                }

                //Default Image
                DefaultSmallNewsImage = ZipFileHelper.GetImage(zipFile, string.Format(SmallIconFormat, Default));
                LoadingImage = ZipFileHelper.GetImage(zipFile, LoadingImageFilename);

                //Let the zip go! We've saved them in memory.
            }
        }


        private string ResolveFiles(string cssFileContents, ICSharpCode.SharpZipLib.Zip.ZipFile zipFile, string tempDirectory, Dictionary<string, string> cssFiles)
        { 
            // Handle image/font resources: find all references to a resource
            var r = new Regex(@"url\(.*\)");
            MatchCollection matches = r.Matches(cssFileContents);

            foreach (Match match in matches)
            {
                var oldPath = match.Value;
                // For the match "url(images/a.png)", Substring(4, length - 5) drops "url(" and ")"
                // and leaves "images/a.png"; quotes inside the parentheses are kept.
                var zipPath = match.Value.Substring(4, match.Value.Length - 5).Trim();

                var newPath = "";
                // Paths are keyed in lower case, so references that differ only in case share one
                // extracted file.
                if (cssFiles.ContainsKey(zipPath.ToLower()))
                {
                    newPath = cssFiles[zipPath.ToLower()];
                }
                else
                {
                    // Only the file name is kept, so two archive paths with the same file name are
                    // written to the same temp file.
                    newPath = Path.Combine(tempDirectory, Path.GetFileName(zipPath));
                    ZipFileHelper.SaveToTempFile(zipFile, zipPath, newPath);

                    cssFiles[zipPath.ToLower()] = newPath;
                }
                
                if (!string.IsNullOrEmpty(newPath))
                {
                    cssFileContents = cssFileContents.Replace(oldPath, string.Format("url(file://{0})", newPath));
                }
            }

            return cssFileContents;
        }


        private void CleanUpDirectory(string tempDirectory)
        {
            if (!Directory.Exists(tempDirectory))
            {
                Directory.CreateDirectory(tempDirectory);
            }
            else
            {
                var dirInfo = new DirectoryInfo(tempDirectory);
                foreach (FileInfo fi in dirInfo.GetFiles())
                {
                    fi.Delete();
                }
            }
        }

        public string GetStory(string originalStory)
        {
            if (CssFilePath != null)
            {
                return AddCSSFile(originalStory, CssFilePath);
            }

            return originalStory;
        }

        private string AddCSSFile(string htmlStory, string cssFile)
        {
            // Only the exact lowercase "<head>" is replaced, at each place it occurs; HTML without
            // it is returned unchanged.
            return htmlStory.Replace("<head>", "<head>\n" + 
                                    "<link rel=\"stylesheet\" type=\"text/css\" href=\"" + cssFile + "\"/>");
        }

        
        #endregion
        #region Properties

        public ImageList HeadlineIconImageList
        {
            get
            {
                return _headlineIconImageList;
            }
        }

        public Image DefaultSmallNewsImage
        {
            get;
            private set;
        }

        public Image LoadingImage
        {
            get;
            private set;
        }


        private string CssFilePath
        {
            get;
            set;
        }

        private string LoadingFilePath
        {
            get;
            set;
        }

        public string LoadingURL
        {
            get
            {
                // Null until LoadFiles has written the loading page; ChangeStory navigates to this
                // value.
                if (!string.IsNullOrEmpty(LoadingFilePath))
                {
                    return "file://" + LoadingFilePath;                    
                }
                else
                {
                    return null;
                }
            }            
        }

        public Dictionary<string, string> ProviderDisplayNames
        {
            get
            {
                // The live dictionary is returned, not a copy.
                return _wireIdToDisplayName;
            }
        }

        public string SourcesXml
        {
            get;
            private set;
        }


        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // The images are disposed before the list, and the field is set to null so that a
            // second Dispose call skips this block.
            if (_headlineIconImageList != null)
            {
                foreach (Image image in _headlineIconImageList.Images)
                {
                    image.Dispose();
                }
                _headlineIconImageList.Images.Clear();
                _headlineIconImageList.Dispose();
                _headlineIconImageList = null;
            }

            if (DefaultSmallNewsImage != null)
            {
                DefaultSmallNewsImage.Dispose();
                this.DefaultSmallNewsImage = null;
            }
            
        }
        #endregion
    }
}
