using System;
using System.Collections.Generic;
using System.Text;

namespace Dalneza.FrontEnd.ClientStation.Modules {
    internal static class News2Utils {

        /// <summary>
        /// Mask used by IsQueryInstrumentValid: an instrument qualifies when its Type shares at
        /// least one bit with this set, not when it matches it exactly.
        /// </summary>
        internal static readonly Dalneza.Mits2.Communication.InstrumentTypes ValidFilterInstrumentTypes =
                    Dalneza.Mits2.Communication.InstrumentTypes.Stock |
                    Dalneza.Mits2.Communication.InstrumentTypes.Index |
                    Dalneza.Mits2.Communication.InstrumentTypes.Contract |
                    Dalneza.Mits2.Communication.InstrumentTypes.Future |
                    Dalneza.Mits2.Communication.InstrumentTypes.Forex |
                    Dalneza.Mits2.Communication.InstrumentTypes.Commodity;

        /// <summary>
        /// Pruned copy of a filter tree, built by GetSelectedNodeData, that holds only nodes that
        /// are selected themselves or have selected descendants.
        /// </summary>
        private class SelectedNodeData {
            public bool CompleteSelection { get; set; }
            /// <summary>
            /// A completely selected node counts as a leaf even when it has children, so it yields
            /// its own description instead of being expanded.
            /// </summary>
            private bool IsLeaf { get { return _children == null || _children.Count == 0 || CompleteSelection; } }
            /// <summary>
            /// Counts leaves below this node; e.g. two children, one complete and one holding three
            /// leaf children, give 1 + 3 = 4.
            /// </summary>
            private int SelectionCount { get { if (IsLeaf) return 1; int selections = 0; foreach (var child in _children) selections += child.SelectionCount; return selections; } }
            public News.Common.NodeData Data { get; set; }
            public List<SelectedNodeData> Children { get { return _children; } set { _children = value; } }
            private List<SelectedNodeData> _children = new List<SelectedNodeData>();

            /// <summary>
            /// A chain of single children collapses to the innermost labels; otherwise children's
            /// labels are concatenated depth-first unless the count rule below applies.
            /// </summary>
            public List<string> GetSelectionStrings() {
                if (IsLeaf) { return new List<string> { Data.Description }; }
                if (_children.Count == 1) { return _children[0].GetSelectionStrings(); }
                int selections = SelectionCount;
                // Only coded nodes are summarised: a coded node with 7 selected leaves gives one
                // label, Description plus ManyItemsSuffix1 formatted with 7, while 4 leaves are
                // listed one by one; nodes without a Code always expand.
                if (Data.Code != null && selections >= 5) {
                    return new List<string> { Data.Description + " " + string.Format(Strings.ManyItemsSuffix1, selections) };
                }
                var result = new List<string>();
                foreach (var child in _children) result.AddRange(child.GetSelectionStrings());
                return result;
            }
        }

        /// <summary>
        /// Null or blank input gives an empty list; otherwise each space-separated term becomes at
        /// most one instrument, and terms that resolve to nothing are dropped without error.
        /// </summary>
        public static Dalneza.Mits2.Communication.Clients.InstrumentDataList AssetStringToInstrumentData(string queryString) {
            Dalneza.Mits2.Communication.Clients.InstrumentDataList instruments = new Dalneza.Mits2.Communication.Clients.InstrumentDataList();
            if(queryString == null || string.IsNullOrEmpty(queryString.Trim())) { return instruments; }
            string[] terms = queryString.Trim().Split(' ');
            foreach(string term in terms) {
                String[] parts = term.Split('\\');
                Dalneza.Mits2.Communication.Clients.InstrumentData instrument = null;
                // A term such as "4\2001\ABC:7" has three parts; the first is parsed as the
                // numeric InstrumentTypes value and the second as the uic, and Int32.Parse throws
                // on non-numeric text here.
                if(parts.Length == 3 && parts[0].Length > 0 && parts[1].Length > 0) { //instrumentTypes\orderBookId\asset
                    Dalneza.Mits2.Communication.InstrumentTypes instrumentTypes = (Dalneza.Mits2.Communication.InstrumentTypes)Int32.Parse(parts[0]);
                    int uic = Int32.Parse(parts[1]);
                    instrument = ClientStation.Shell.Instruments.GetInstrument(uic, instrumentTypes); //orderBookId
                }
                // Fallback uses the last backslash part, or the whole term when there is none,
                // split on '/': a bare name with no colon is looked up as Forex; a
                // "symbol:exchange" name, as written by InstrumentDataToAssetString for stocks,
                // indices and CFDs, is looked up as Index; names with the forex or futures prefix
                // use their second part; any other prefix leaves the instrument unchanged.
                if(instrument == null || instrument.InstrumentTypes == Dalneza.Mits2.Communication.InstrumentTypes.None) { //try updating instrument again with the string only solution
                    string[] assetParts = parts[parts.Length - 1].Split('/');
                    if(assetParts.Length == 1) { //no subName, ie. "Eur/usd" and not "Forex/Eur/usd"
                        if(!assetParts[0].Contains(":")) {
                            instrument = ClientStation.Shell.Instruments.GetInstrument(assetParts[0], Dalneza.Mits2.Communication.InstrumentTypes.Forex); //asset (hopefully)
                        } else {
                            instrument = ClientStation.Shell.Instruments.GetInstrument(assetParts[0], Dalneza.Mits2.Communication.InstrumentTypes.Index);
                            // If the instrument found does not allow the Index type, the same name
                            // is looked up again as CompanyShares.
                            if((instrument.LegalInstrumentTypes & Dalneza.Mits2.Communication.InstrumentTypes.Index) == Dalneza.Mits2.Communication.InstrumentTypes.None) {
                                instrument = ClientStation.Shell.Instruments.GetInstrument(assetParts[0], Dalneza.Mits2.Communication.InstrumentTypes.CompanyShares);
                            }
                        }
                    } else if(assetParts[0] == News.Common.NewsSubscriptionQuery.AssetForexPrefix) {
                        instrument = ClientStation.Shell.Instruments.GetInstrument(assetParts[1], Dalneza.Mits2.Communication.InstrumentTypes.Forex);
                    } else if(assetParts[0] == News.Common.NewsSubscriptionQuery.AssetFuturesPrefix) {
                        // Underscores go back to spaces, undoing the replacement
                        // InstrumentDataToAssetString makes for futures descriptions.
                        instrument = ClientStation.Shell.Instruments.GetInstrument(assetParts[1].Replace('_', ' '), Dalneza.Mits2.Communication.InstrumentTypes.Future);
                    }
                }
                // Only instruments with a real type are kept, and the list's Contains check keeps
                // each one at most once.
                if(instrument != null && instrument.InstrumentTypes != Dalneza.Mits2.Communication.InstrumentTypes.None && !instruments.Contains(instrument)) {
                    instruments.Add(instrument);
                }
            }
            return instruments;
        }

        /// <summary>
        /// Null input returns null. Items that resolve to a group collection are skipped, each
        /// group becomes its own token, and plain instruments are gathered and rendered together at
        /// the end so duplicates among them are dropped.
        /// </summary>
        public static string InstrumentPersistDataToAssetString(IList<Dalneza.Mits2.Communication.Clients.InstrumentPersistData> persistDataList) {
            if(persistDataList == null) { return null; }
            List<Dalneza.Mits2.Communication.Clients.InstrumentData> instruments = new List<Dalneza.Mits2.Communication.Clients.InstrumentData>();
            bool containsCategory = false;
            StringBuilder text = new StringBuilder();
            foreach(Dalneza.Mits2.Communication.Clients.InstrumentPersistData persistData in persistDataList) {
                Dalneza.Mits2.Communication.Clients.InstrumentGroupCollection collection = ClientStation.Shell.Instruments.GetInstrumentGroupCollection(persistData);
                if(collection != null) { continue; }
                if(ClientStation.Shell.Instruments.IsInstrumentGroup(persistData)) {
                    Dalneza.Mits2.Communication.Clients.InstrumentGroup group = ClientStation.Shell.Instruments.GetInstrumentGroup(persistData);
                    if(group != null) {
                        containsCategory = true;
                        text.Append(InstrumentGroupToAssetString(group));
                        // The separator before the next token; the final Trim removes the trailing
                        // one.
                        text.Append(' ');
                    }
                } else {
                    Dalneza.Mits2.Communication.Clients.InstrumentData instrument = ClientStation.Shell.Instruments.GetInstrument(persistData);
                    if(instrument != null) { instruments.Add(instrument); }
                }
            }
            text.Append(InstrumentDataToAssetString(instruments));
            string toReturn = text.ToString().Trim(); //remove potential whitespaces at the end and begining
            // E.g. a list holding only a group whose types are all hidden by
            // ClientVisibleInstruments renders as "", so a category was found but no text
            // resulted, and the exception replaces an empty return.
            if(toReturn.Length == 0 && containsCategory) { throw new QueryNotRequiredException(); }
            return toReturn;
        }

        /// <summary>
        /// Each item is resolved as a group or an instrument, and items that resolve to neither are
        /// dropped. The result lists all groups first and then all instruments, so the original
        /// order is not kept.
        /// </summary>
        public static List<Dalneza.Mits2.Communication.Clients.InstrumentPersistData> SimplifyPersistDataList(List<Dalneza.Mits2.Communication.Clients.InstrumentPersistData> originalList) {
            List<Dalneza.Mits2.Communication.Clients.InstrumentGroup> instrumentGroups = new List<Dalneza.Mits2.Communication.Clients.InstrumentGroup>();
            List<Dalneza.Mits2.Communication.Clients.InstrumentData> instruments = new List<Dalneza.Mits2.Communication.Clients.InstrumentData>();
            foreach(Dalneza.Mits2.Communication.Clients.InstrumentPersistData persistData in originalList) {
                if(ClientStation.Shell.Instruments.IsInstrumentGroup(persistData)) {
                    Dalneza.Mits2.Communication.Clients.InstrumentGroup group = ClientStation.Shell.Instruments.GetInstrumentGroup(persistData);
                    if(group != null) {
                        instrumentGroups.Add(group);
                    }
                } else {
                    Dalneza.Mits2.Communication.Clients.InstrumentData instrument = ClientStation.Shell.Instruments.GetInstrument(persistData);
                    if(instrument != null) { instruments.Add(instrument); }
                }
            }
            // if group is Stocks & Contracts:
            for(int i = 0; i < instrumentGroups.Count; ++i) {
                // Only StocksAndContracts groups prune others; groups of other types are kept as
                // they are and never remove anything.
                Dalneza.Mits2.Communication.Clients.InstrumentGroup group = instrumentGroups[i];
                if(group.GroupType == Dalneza.Mits2.Communication.Clients.InstrumentGroupType.StocksAndContracts) {
                    //if same instruments are in both levels remove it from the top
                    if(group.IsTopLevel()) {
                        // Other groups whose InstrumentTypes equal this top-level group's mask
                        // exactly are removed; mere overlap is not enough.
                        for(int j = 0; j < instrumentGroups.Count; ++j) {
                            if(i == j) { continue; }
                            if(instrumentGroups[j].InstrumentTypes == group.InstrumentTypes) {
                                instrumentGroups.RemoveAt(j);
                                // Keeps i on the same group after a removal before it: e.g. with i
                                // = 2, removing j = 0 shifts the group to index 1, so i becomes 1;
                                // j-- revisits the element that moved into slot j.
                                if(j < i) { i--; }
                                j--;
                            }
                        }
                    }
                    //if the instrument has it's specific type remove it
                    for(int j = 0; j < instruments.Count; ++j) {
                        // An instrument is removed when the group holds one with the same Symbol
                        // and at least one shared Type bit; break ends the scan because j now
                        // names a different instrument, and j-- compensates for the shift.
                        foreach(Dalneza.Mits2.Communication.Clients.InstrumentData instrumentInGroup in group.InstrumentList) {
                            if(instrumentInGroup.Symbol == instruments[j].Symbol && (instrumentInGroup.Type & instruments[j].Type) > 0) {
                                instruments.RemoveAt(j);
                                j--;
                                break;
                            }
                        }
                    }
                }
            }
            List<Dalneza.Mits2.Communication.Clients.InstrumentPersistData> persistDataList = new List<Dalneza.Mits2.Communication.Clients.InstrumentPersistData>();
            foreach(var group in instrumentGroups) {
                // Groups are persisted with InstrumentOptions.None, whatever options the original
                // persist data carried.
                persistDataList.Add(group.GetPersistData(Dalneza.Mits2.Communication.Clients.InstrumentOptions.None));
            }
            foreach(var inst in instruments) {
                persistDataList.Add(inst.GetPersistData());
            }
            return persistDataList;
        }

        /// <summary>
        /// Produces one group's token text; when the group's types are hidden by
        /// ClientVisibleInstruments, the two category branches return an empty string.
        /// </summary>
        public static string InstrumentGroupToAssetString(Dalneza.Mits2.Communication.Clients.InstrumentGroup group) {
            Dalneza.Mits2.Communication.InstrumentTypes visibleInstruments = ClientStation.Shell.Connection.ClientVisibleInstruments;
            string asset = "";
            if(group.IsTopLevel() &&
                group.GroupType == Dalneza.Mits2.Communication.Clients.InstrumentGroupType.StocksAndContracts) {
                // In a top-level StocksAndContracts group, the Stock, Future and Cfd branches need
                // the whole type mask to equal that category's mask, while Forex and Contract need
                // only one shared bit, so their order decides which token a mixed group gets.
                if((group.InstrumentTypes & visibleInstruments) > Dalneza.Mits2.Communication.InstrumentTypes.None) {
                    if(group.InstrumentTypes == Dalneza.Mits2.Communication.Clients.InstrumentData.GetInstrumentTypes(Dalneza.Mits2.Communication.Clients.InstrumentCategory.Stock)) {
                        // @"\\" is two literal backslashes, so the token reads as empty type and
                        // uic fields followed by the category name; AssetStringToInstrumentData
                        // then sees empty first parts and skips the uic lookup.
                        asset = @"\\" + News.Common.NewsSubscriptionQuery.AssetSharesCategory;
                    } else if(group.InstrumentTypes == Dalneza.Mits2.Communication.Clients.InstrumentData.GetInstrumentTypes(Dalneza.Mits2.Communication.Clients.InstrumentCategory.Future)) {
                        asset = @"\\" + News.Common.NewsSubscriptionQuery.AssetFuturesCategory;
                    } else if(group.InstrumentTypes == Dalneza.Mits2.Communication.Clients.InstrumentData.GetInstrumentTypes(Dalneza.Mits2.Communication.Clients.InstrumentCategory.Cfd)) {
                        asset = @"\\" + News.Common.NewsSubscriptionQuery.AssetCfdsCategory;
                    } else if((group.InstrumentTypes & Dalneza.Mits2.Communication.InstrumentTypes.Forex) > Dalneza.Mits2.Communication.InstrumentTypes.None) {
                        asset = @"\\" + News.Common.NewsSubscriptionQuery.AssetForexCategory;
                    } else if((group.InstrumentTypes & Dalneza.Mits2.Communication.InstrumentTypes.Contract) > Dalneza.Mits2.Communication.InstrumentTypes.None) {
                        asset = InstrumentDataToAssetString(group.InstrumentList);
                    }
                }

            } else if(group.ExchangeId > 0 &&
                (group.InstrumentTypes & (Dalneza.Mits2.Communication.InstrumentTypes.Stock | Dalneza.Mits2.Communication.InstrumentTypes.Index)) > Dalneza.Mits2.Communication.InstrumentTypes.None &&
                group.SubType == Dalneza.Mits2.Communication.Enums.InstrumentSubTypes.Unknown) {
                if((group.InstrumentTypes & visibleInstruments) > Dalneza.Mits2.Communication.InstrumentTypes.None) {
                    // E.g. ExchangeId 12 gives two backslashes, the exchange prefix, "/" and "12".
                    asset = @"\\" + News.Common.NewsSubscriptionQuery.AssetExchangePrefix + "/" + group.ExchangeId;
                }
            } else {
                // Groups that fit neither case are written out as their individual instruments.
                asset = InstrumentDataToAssetString(group.InstrumentList);
            }
            return asset.Trim();
        }

        public static string InstrumentDataToAssetString(IList<Dalneza.Mits2.Communication.Clients.InstrumentData> data) {
            if(data == null) { return ""; }
            string text = "";
            Dalneza.Mits2.Communication.InstrumentTypes visibleInstrumentTypes = ClientStation.Shell.Connection.ClientVisibleInstruments;
            foreach(Dalneza.Mits2.Communication.Clients.InstrumentData instrument in data) {
                if(instrument == null || !instrument.IsValid || (instrument.InstrumentTypes & visibleInstrumentTypes) == Dalneza.Mits2.Communication.InstrumentTypes.None) { continue; }
                string addition = null;
                if((instrument.Type & Dalneza.Mits2.Communication.InstrumentTypes.Forex) > Dalneza.Mits2.Communication.InstrumentTypes.None) {
                    addition = News.Common.NewsSubscriptionQuery.AssetForexPrefix + "/" + instrument.Symbol;
                } else if((instrument.Type & (Dalneza.Mits2.Communication.InstrumentTypes.Stock | Dalneza.Mits2.Communication.InstrumentTypes.Index | Dalneza.Mits2.Communication.InstrumentTypes.Cfd)) > Dalneza.Mits2.Communication.InstrumentTypes.None) {
                    // Keeps the text before the first colon and appends the exchange id: symbol
                    // "ABC:X" on exchange 7 gives "ABC:7".
                    addition = instrument.Symbol.Split(':')[0] + ":" + instrument.Exchange.Id.ToString();
                } else if((instrument.Type & Dalneza.Mits2.Communication.InstrumentTypes.Future) > Dalneza.Mits2.Communication.InstrumentTypes.None) {
                    // Spaces become underscores so the description cannot split the token when the
                    // string is later split on spaces.
                    addition = News.Common.NewsSubscriptionQuery.AssetFuturesPrefix + "/" + instrument.Description.Replace(' ', '_');
                } else if((instrument.Type & Dalneza.Mits2.Communication.InstrumentTypes.Commodity) > Dalneza.Mits2.Communication.InstrumentTypes.None) {
                    addition = News.Common.NewsSubscriptionQuery.AssetCommoditiesPrefix + "/" + instrument.Description.Replace(' ', '_');
                } else {
                    addition = instrument.Symbol;
                }

                if(addition != null) {
                    // The first token gets no leading separator.
                    if(String.IsNullOrEmpty(text)) {
                        text = "";
                    } else if((text + " ").IndexOf(@"\" + addition + " ") >= 0) {
                        continue; //no duplicates
                    } else {
                        text += " ";
                    }
                    // The types are written as a decimal int, which AssetStringToInstrumentData
                    // reads back with Int32.Parse.
                    text += (Int32)instrument.InstrumentTypes + @"\" + instrument.Uic + @"\" + addition;
                }
            }
            return text;
        }

        /// <summary>
        /// Counts the criteria that are set: search terms, each non-empty filter tree, historic
        /// mode and instruments. Exactly one criterion returns its own label; none or several
        /// return AdvancedSearch. E.g. Sectors alone gives its tree label, while Sectors on a
        /// non-live query gives a count of 2 and AdvancedSearch.
        /// </summary>
        public static string GetModuleCaptionForQuery(Dalneza.FrontEnd.ClientStation.Modules.News2Components.News2Query query, News.Common.INewsManager newsManager) {
            int count = 0;
            string value = null;
            string advancedSearch = Strings.AdvancedSearch;

            if(!string.IsNullOrEmpty(query.SearchTerms)) { value = advancedSearch; count++; }
            var filterData = new Dictionary<News.Common.FilterTreeType, string>();
            filterData.Add(News.Common.FilterTreeType.Sectors, query.Sectors);
            filterData.Add(News.Common.FilterTreeType.Subjects, query.Subjects);
            filterData.Add(News.Common.FilterTreeType.Countries, query.Countries);
            filterData.Add(News.Common.FilterTreeType.Sources, query.Sources);
            foreach(var entry in filterData) {
                var type = entry.Key;
                var filterString = entry.Value;
                if(!string.IsNullOrEmpty(filterString)) {
                    // A single code has no inner space after trimming and gets its tree label;
                    // several codes count as an advanced search.
                    if(!filterString.Trim().Contains(' '.ToString())) {
                        value = BuildFilterText(newsManager.GetTree(type), filterString, false);
                    } else {
                        value = advancedSearch;
                    }
                    count++;
                }
            }

            if(!query.IsLive) { value = Strings.HistoricSearch; count++; }

            if(query.Instruments != null && query.Instruments.Count > 0) {
                string instrumentsText = null;
                if(query.Instruments.Count == 1) {
                    instrumentsText = BuildInstrumentText(query.Instruments, false);
                }
                // BuildInstrumentText never returns null, so null here means more than one
                // instrument was chosen.
                if(instrumentsText != null) {
                    value = instrumentsText;
                } else {
                    value = advancedSearch;
                }
                count++;
            }

            if(count == 1) { return value; }

            return advancedSearch;
        }

        /// <summary>
        /// Empty codes give AllItems. Otherwise labels from the pruned selection tree are joined by
        /// spaces, optionally each in square brackets, and codes matching no node give an empty
        /// string.
        /// </summary>
        internal static string BuildFilterText(News.Common.NodeData rootNode, string selectedCodes, bool includeSquareBrackets) {
            StringBuilder text = new StringBuilder();
            if(String.IsNullOrEmpty(selectedCodes)) {
                text.Append(Strings.AllItems);
            } else {
                // The list is consumed by GetSelectedNodeData, which removes each code as it is
                // matched.
                List<string> filterCodes = new List<string>(selectedCodes.Split(' '));
                SelectedNodeData data = GetSelectedNodeData(filterCodes, rootNode);
                if(data != null) {
                    // When the whole root is selected, the root's children are labelled instead of
                    // the root itself; e.g. a root whose children A and B are fully selected gives
                    // "A B".
                    if(object.ReferenceEquals(data.Data, rootNode) && data.CompleteSelection) {
                        foreach(SelectedNodeData child in data.Children) {
                            foreach(var selectionString in child.GetSelectionStrings()) {
                                if(includeSquareBrackets) {
                                    text.AppendFormat("[{0}]{1}", selectionString, ' ');
                                } else {
                                    text.Append(selectionString);
                                    text.Append(' ');
                                }
                            }
                        }
                    } else {
                        foreach(var selectionString in data.GetSelectionStrings()) {
                            if(includeSquareBrackets) {
                                text.AppendFormat("[{0}]{1}", selectionString, ' ');
                            } else {
                                text.Append(selectionString);
                                text.Append(' ');
                            }
                        }
                    }
                }
                // Drops the space or bracket separator left after the last label.
                if(text.Length > 1) { //remove last separator
                    text = text.Remove(text.Length - 1, 1);
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Post-order recursion: children are matched before their parent, so a code is consumed by
        /// the deepest, earliest node that matches it. Returns null when nothing in the subtree is
        /// selected.
        /// </summary>
        private static SelectedNodeData GetSelectedNodeData(List<string> selectedItems, News.Common.NodeData node) {
            List<SelectedNodeData> sons = new List<SelectedNodeData>();
            foreach(News.Common.NodeData child in node.Children) {
                SelectedNodeData childData = GetSelectedNodeData(selectedItems, child);
                if(childData != null) { sons.Add(childData); }
            }
            bool thisCompleteSelection = false;
            if(node.Code != null) {
                // The match is a case-insensitive suffix test, so the selected item "XBC" also
                // matches a node coded "BC".
                string selected = selectedItems.Find(s => s.EndsWith(node.Code, StringComparison.OrdinalIgnoreCase));
                // Find gives null when nothing matches, and Remove(null) is then false because
                // Split never produces null entries.
                if(selectedItems.Remove(selected)) {
                    thisCompleteSelection = true;
                }
            }
            if(thisCompleteSelection || sons.Count > 0) {
                SelectedNodeData data = new SelectedNodeData();
                data.Data = node;
                data.Children = sons;
                // A node is complete if its own code matched, or if every child is present and
                // complete: 3 of 3 complete children make it complete, while 2 of 3 leave it
                // partial with those two kept.
                data.CompleteSelection = thisCompleteSelection || ((sons.Count == node.Children.Count) && sons.FindAll(x => x.CompleteSelection).Count == sons.Count);
                return data;
            }
            return null;
        }

        /// <summary>
        /// Each item becomes a group collection name, the name of a group with visible types, or a
        /// valid instrument's Symbol; unresolved or hidden items are skipped, and an empty result
        /// becomes AllItems.
        /// </summary>
        internal static string BuildInstrumentText(List<Dalneza.Mits2.Communication.Clients.InstrumentPersistData> instrumentPersistDataList, bool includeSquareBrackets) {
            string str = string.Empty;
            if(instrumentPersistDataList != null) {
                foreach(Dalneza.Mits2.Communication.Clients.InstrumentPersistData persistData in instrumentPersistDataList) {
                    Dalneza.Mits2.Communication.Clients.InstrumentGroupCollection collection = ClientStation.Shell.Instruments.GetInstrumentGroupCollection(persistData);
                    string format = includeSquareBrackets ? "[{0}] " : "{0} ";
                    if(collection != null) {
                        str += string.Format(format, collection.Name);
                    } else if(ClientStation.Shell.Instruments.IsInstrumentGroup(persistData)) {
                        Dalneza.Mits2.Communication.Clients.InstrumentGroup group = ClientStation.Shell.Instruments.GetInstrumentGroup(persistData);
                        if(group != null && (group.InstrumentTypes & ClientStation.Shell.Connection.ClientVisibleInstruments) > Dalneza.Mits2.Communication.InstrumentTypes.None) {
                            str += string.Format(format, Dalneza.FrontEnd.ClientStation.StringHelper.GetInstrumentGroupName(group));
                        }
                    } else {
                        Dalneza.Mits2.Communication.Clients.InstrumentData instrument = ClientStation.Shell.Instruments.GetInstrument(persistData);
                        if(instrument != null &&
                           instrument.IsValid) {
                            str += string.Format(format, instrument.Symbol);
                        }
                    }
                }
            }
            if(str == string.Empty) {
                str = Strings.AllItems;
            }
            return str.Trim();
        }

        /// <summary>
        /// Test whether all instruments defined in News query are valid.
        /// </summary>
        /// <param name="query">News module query</param>
        /// <param name="shell">Shell</param>
        /// <returns>True if all instruments are valid, otherwise false.</returns>
        public static bool AllQueryInstrumentsAreValid(Dalneza.FrontEnd.ClientStation.Modules.News2Components.News2Query query, IShell shell, ref Dalneza.Mits2.Communication.Clients.InstrumentData firstInvalidInstrument) {
            // Stops at the first invalid instrument; firstInvalidInstrument is written only then
            // and may become null when the persist data does not resolve. A null Instruments list
            // counts as valid. Lookups use the shell passed in, not ClientStation.Shell.
            var isValid = true;
            if(query.Instruments != null) {
                foreach(Dalneza.Mits2.Communication.Clients.InstrumentPersistData persistent in query.Instruments) {
                    Dalneza.Mits2.Communication.Clients.InstrumentData instrumentData = shell.Instruments.GetInstrument(persistent);
                    if(!IsQueryInstrumentValid(instrumentData)) {
                        firstInvalidInstrument = instrumentData;
                        isValid = false;
                        break;
                    }
                }
            }
            return isValid;
        }

        /// <summary>
        /// Test whether instrument is valid for news query.
        /// </summary>
        /// <param name="instrumentData">Instrument to test validity.</param>
        /// <returns>True if instrument is valid, otherwise false.</returns>
        public static bool IsQueryInstrumentValid(Dalneza.Mits2.Communication.Clients.InstrumentData instrumentData) {
            // Null, unresolved or invalid instruments fail, as do types sharing no bit with
            // ValidFilterInstrumentTypes.
            var isValid = instrumentData != null &&
                          instrumentData.IsValid &&
                          (instrumentData.Type & ValidFilterInstrumentTypes) != 0;
            return isValid;
        }
    }

    /// <summary>
    /// Thrown by InstrumentPersistDataToAssetString and carries no message or data.
    /// </summary>
    internal class QueryNotRequiredException : Exception { } //everything was set without instruments - query is ok - don't need to refresh
}
