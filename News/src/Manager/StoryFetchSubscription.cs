/*
 * Fetches a single news story by resource id and turns its XML into display markup with a compiled
 * XSLT supplied by the caller. Start marks the subscription running and asks the feed for the
 * story. NewsFeed_StoryReady is the feed's callback: it ignores stories while stopped or with
 * another id, builds stylesheet parameters from the locale and the StoryParts flags, and runs the
 * transform with a StoryXSLTHelper as an extension object. Once its story has arrived it stops
 * itself, whether or not the transform succeeded, and passes the rewritten story to the ready
 * handler, on the synchronizing object's thread when that is required.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Globalization;
using System.Xml;
using System.Xml.Xsl;
using System.Diagnostics.CodeAnalysis;

using News.Common;

namespace News.Manager
{
    internal class StoryFetchSubscription: Subscription
    {
        private readonly string _resourceId; // this subscription is currently only for on resource
        private readonly NewsStoryReady _newsStoryReadyHandler;
        private readonly string _providerId;
        /// <summary>
        /// Set by Start and cleared by Stop, including the Stop that follows a matching story;
        /// while false, every incoming story is ignored.
        /// </summary>
        private bool _isRunning;
        private NewsStoryParams _params;

        public StoryFetchSubscription(INewsFeed newsFeed, SubscriptionInfo subscriptionInfo, ILog logger,
            string resourceId, string providerId, NewsStoryParams storyParams,
            NewsStoryReady newsStoryReadyHandler,
            NewsErrorOccurred newsStoryErrorHandler, ISynchronizeInvoke synchronizingObject, IInstrumentTranslator instrumentTranslator)
            : base(newsFeed, subscriptionInfo, logger, newsStoryErrorHandler, synchronizingObject, instrumentTranslator)
        {
            _resourceId = resourceId;
            _providerId = providerId;
            _params = storyParams;
            _newsStoryReadyHandler = newsStoryReadyHandler;
        }

        public void Start()
        {
            Logger.Debug("StoryFetchSubscription.Start() for subscription: {0} - story resourceId: {1}", SubscriptionInfo, _resourceId);

            // Set before the request, so a callback raised while GetXmlStory is still running is
            // not ignored as stopped.
            _isRunning = true;

            NewsFeed.GetXmlStory(SubscriptionInfo, _resourceId);
        }

        public override void Stop()
        {
            Logger.Debug("StoryFetchSubscription.Stop() for subscription: {0}", SubscriptionInfo);

            _isRunning = false;
        }

        /// <summary>
        /// Returns true when the subscription is stopped or the story was transformed and
        /// delivered; returns false for another id, a null provider id, or a failed transform.
        /// </summary>
        public bool NewsFeed_StoryReady(Story story, XslCompiledTransform transform)
        {
            Story newStory = null;
            if (!_isRunning) return true;

            if (story.Id == _resourceId)
            {
                // Without a provider id the story is neither transformed nor delivered, but the
                // subscription still stops below.
                if (_providerId != null)
                {
                    try
                    {
                        var helper = new StoryXSLTHelper(story, TranslateInstruments, _params.Translations, SynchronizingObject);

                        var transformArgs = new XsltArgumentList();
                        // Scans the raw XML text, markup included, so any character in the
                        // right-to-left range anywhere in it sets rtl.
                        transformArgs.AddParam("rtl", "", hasRTLCharacter(story.StoryText));
                        transformArgs.AddParam("locale", "", _params.Locale);
                        // Each flag is true only when its bit is set in StoryParts; for example,
                        // if StoryParts holds only Body and Headline, showBody and showHeadline
                        // are true and every other flag is false.
                        transformArgs.AddParam("includeRelatedFooter", "", (_params.StoryParts & NewsStoryParts.AllRelatedNews) != 0);

                        transformArgs.AddParam("providerID", "", EncodeProviderId(_providerId));
                        transformArgs.AddParam("showBody", "", (_params.StoryParts & NewsStoryParts.Body) != 0);
                        transformArgs.AddParam("showHeadline", "", (_params.StoryParts & NewsStoryParts.Headline) != 0);
                        transformArgs.AddParam("showDate", "", (_params.StoryParts & NewsStoryParts.Date) != 0);
                        transformArgs.AddParam("showImage", "", (_params.StoryParts & NewsStoryParts.Image) != 0);
                        transformArgs.AddParam("showPrintIcon", "", (_params.StoryParts & NewsStoryParts.PrintIcon) != 0);
                        transformArgs.AddParam("showRelatedCompanies", "", (_params.StoryParts & NewsStoryParts.RelatedNewsCompanies) != 0);
                        transformArgs.AddParam("showRelatedSectors", "", (_params.StoryParts & NewsStoryParts.RelatedNewsSectors) != 0);
                        transformArgs.AddParam("showRelatedSubjects", "", (_params.StoryParts & NewsStoryParts.RelatedNewsSubjects) != 0);
                        transformArgs.AddParam("showRelatedRegions", "", (_params.StoryParts & NewsStoryParts.RelatedNewsRegions) != 0);
                        transformArgs.AddParam("includeRelatedLinks", "", (_params.StoryParts & NewsStoryParts.IncludeRelatedLinks) != 0);
                        transformArgs.AddParam("showHeadlinesPlaintext", "", (_params.StoryParts & NewsStoryParts.ShowHeadlinesPlaintext) != 0);
                        transformArgs.AddParam("outputFullHtml", "", (_params.StoryParts & NewsStoryParts.OutputFullHtml) != 0);
                        transformArgs.AddParam("showOpenReportLink", "", (_params.StoryParts & NewsStoryParts.ShowOpenReportLink) != 0);
                        // Stylesheet calls in the urn:storyHelper namespace reach the helper's
                        // public methods.
                        transformArgs.AddExtensionObject("urn:storyHelper", helper);

                        var storyDocument = new XmlDocument();
                        storyDocument.PreserveWhitespace = true;
                        // Malformed story text makes LoadXml throw, which the catch below turns
                        // into a logged warning and an error callback.
                        storyDocument.LoadXml(story.StoryText);

                        var storyWriter = new StringWriter(CultureInfo.InvariantCulture);
                        transform.Transform(storyDocument, transformArgs, new XmlTextWriter(storyWriter));

                        // The transformed markup replaces the text on the same Story object, and
                        // that object is what the handler receives.
                        story.StoryText = storyWriter.ToString();
                        story.ProviderId = _providerId;
                        newStory = story;
                    }
                    catch (Exception ex)
                    {
                        Logger.WarnException(NewsLogEventId.NewsManagerFetchStoryFailed, 
                            String.Format(CultureInfo.InvariantCulture, "Error occurred transforming story with id [{0}]", story.Id), ex);

                        InvokeNewsErrorOccurred(NewsErrorType.NoResultError, "Unknown error occurred transforming news story", true);
                    }
                }

                // Runs once the id matches, whatever the outcome above, so a later story with the
                // same id is ignored.
                Stop();
            }

            if (newStory != null)
            {
                InvokeNewsStoryReady(story);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Replaces six characters with words and lowercases the result so it can serve as a CSS
        /// class; for example, "AB-C/1" becomes "ABminusC/1", then "ABminusCslash1", then
        /// "abminuscslash1".
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "These class are in lower case in CSS file.")]
        private static string EncodeProviderId(string providerId)
        {
            // these characters cause problems with CSS, so encode them.
            return
                providerId.Replace("-", "minus").Replace("/", "slash").Replace("=", "equal").Replace("*", "star"). 
                Replace("@", "atsign").Replace("%", "percent" ).ToLowerInvariant();
        }

        /// <summary>
        /// With a handler and a synchronizing object that needs invoking, the call is queued with
        /// BeginInvoke and returns without waiting; otherwise the handler runs on the current
        /// thread.
        /// </summary>
        protected void InvokeNewsStoryReady(Story story)
        {
            if (_newsStoryReadyHandler != null)
            {
                if (SynchronizingObject != null && SynchronizingObject.InvokeRequired)
                {
                    SynchronizingObject.BeginInvoke(_newsStoryReadyHandler, new object[] { story });
                }
                else
                {
                    _newsStoryReadyHandler(story);
                }
            }
        }

        /// <summary>
        /// Both bounds are inclusive.
        /// </summary>
        const int rtlRangeStart = 0x590;
        const int rtlRangeEnd = 0x77f;

        /// <summary>
        /// Stops at the first character in range; an empty string gives false.
        /// </summary>
        static bool hasRTLCharacter(string text)
        {
            bool result = false;

            foreach (char charAt in text)
            {

                if (charAt >= rtlRangeStart && charAt <= rtlRangeEnd) /* characters within hebrew, arabic and syriac ranges */
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
    }
}
