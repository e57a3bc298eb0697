/*
 * Helper methods for the TradeMaker module. One reports the version of the assembly that holds
 * this code. The others decide whether a stored collection of trade ideas matches a fresh
 * TradeIdeaList, by Id and IsSameAs, and collect the ideas whose UserState changed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Common
{
    public class TradeMakerUtils
    {
        static public Version GetVersion()
        {
            // GetExecutingAssembly returns the assembly containing this class, which need not be
            // the host executable.
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            AssemblyName executingAssemblyName = executingAssembly.GetName();
            return executingAssemblyName.Version;
        }

        /// <summary>
        /// Compares two Lists of TradeIdeas and returns true if they are equal, false otherwise
        /// </summary>
        public static bool CompareTradeIdeasLists(ICollection<TradeIdea> oldList, TradeIdeaList newList, out TradeIdeaList trlOut)
        {
            // trlOut stays null unless some matched idea has a different UserState. Neither list
            // may be null, because Count is read on both first.
            trlOut = null;
            if (oldList.Count != newList.Count)
            {
                return false;
            }

            foreach (TradeIdea oldTradeIdea in oldList)
            {
                TradeIdea newTradeIdea = newList.Find(oldTradeIdea.Id);
                if (newTradeIdea == null)
                {
                    return false;
                }
                else
                {
                    if (!CompareTradeIdeas(newTradeIdea, oldTradeIdea))
                    {
                        return false;
                    }

                    // Example: old [A, B] and new [A, B'], where B' passes IsSameAs but has a
                    // different UserState, returns true with trlOut = [B'].
                    if (newTradeIdea.UserState != oldTradeIdea.UserState)
                    {
                        //Just store the changed trade ideas.
                        if (trlOut == null)
                        {
                            trlOut = new TradeIdeaList();
                        }
                        trlOut.Add(newTradeIdea);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Two nulls count as equal and a single null as unequal; otherwise the result is
        /// tr1.IsSameAs(tr2).
        /// </summary>
        public static bool CompareTradeIdeas(TradeIdea tr1, TradeIdea tr2)
        {
            bool bEqual = false;

            // Are they both null?
            if (tr1 == null && tr2 == null)
            {
                bEqual = true;
            }
            // If the other one is null?
            else if ((tr1 != null && tr2 == null) || (tr1 == null && tr2 != null))
            {
                bEqual = false;                
            }
            // now compare the property values of both objects.
            else
            {
                bEqual = tr1.IsSameAs(tr2);
            }
            return bEqual;
        }
    }
}
