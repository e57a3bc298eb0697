/*
 * Declares the headline callback: a list of headlines, a clearExistingHeadlines flag and the
 * PageData for the page.
 */
using System.Collections.Generic;

namespace News.Common
{
    public delegate void NewsHeadlinesReady(IList<Headline> headlines, bool clearExistingHeadlines, PageData page);
}
