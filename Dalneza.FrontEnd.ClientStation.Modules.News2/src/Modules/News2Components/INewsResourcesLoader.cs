using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules.News2Components
{
    /// <summary>
    /// Column identifiers for the headline grid.
    /// </summary>
    public enum News2HeadlineGridColumn
    {
        Id,
        DateTime,
        Provider,
        HeadlineText,
        DisplayOrder,
        DateDay
    }
    /// <summary>
    /// The loader is registered as a service and loaded by the news service factory. SourcesXml is
    /// passed to the feed as its sources resource.
    /// </summary>
    public interface INewsResourcesLoader : IDisposable
    {
        /// <summary>
        /// <para>
        /// tempDirectory - This ic just a place that we can use to save the files incase anything needs to be done differently vs
        /// the News plugin.
        /// </para>
        /// </summary>
        void Load(string dataDirectory, string tempDirectory);
        string GetStory(string originalStory);
        ImageList HeadlineIconImageList { get; }
        Image DefaultSmallNewsImage { get; }
        Image LoadingImage { get; }
        string LoadingURL { get; }
        Dictionary<string, string> ProviderDisplayNames { get; }
        string SourcesXml { get; }
    }
}
