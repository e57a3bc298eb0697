/*
 * Turns a free-text search string into a flat list of match objects: single literals, OR groups
 * and negated terms. GetNextWord splits the text into words, quoted phrases and lone bracket or
 * dash symbols. GetNextToken classifies these as literal, OR or NOT and drops brackets and
 * symbol-only words. GetMatches then folds the tokens into matches, holding each literal back one
 * token so that a following OR can claim it. A last word of two or more characters that ends in a
 * letter or digit and is not negated gets "*" appended first.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace News.Feed.AcquireMedia.FilterString
{
    // https://www.acquiremedia.com/newscube/v3/#advanced_search
    //
    // Operator precedence
    //  ()
    //  -
    //  +
    // *
    //
    // To comply with the documentation of entering single strings to search for
    // we will assume that typing a last word of at least two characters will add "*" to it,
    // unless that word is negated
    // eg,  typing in fork will produce fork*

    internal static class AdvancedTextMatch
    {
        public static List<IMatch> GetMatches(string text)
        {
            // Include the "smart" * at the end
            if (!string.IsNullOrEmpty(text) && char.IsLetterOrDigit(text[text.Length - 1]))
            {
                // The text is split on single spaces, so "fork" becomes "fork*", "a" stays "a",
                // and "NOT fork" or "-fork" gets no star.
                string[] words = text.Split(' ');
                string lastWord = words[words.Length - 1];
                if (lastWord.Length >= 2)
                {
                    bool negated = words.Length >= 2 &&
                                   words[words.Length - 2].ToUpperInvariant() == "NOT";

                    if (!negated && lastWord.StartsWith("-", StringComparison.OrdinalIgnoreCase))
                    {
                        negated = true;
                    }

                    if (!negated)
                    {
                        text += "*"; // include @ end
                    }
                }
            }

            // GetNextWord consumes characters from this queue, so tokens are read strictly left to
            // right with no backtracking.
            Queue<char> text_queue = new Queue<char>(text.ToCharArray());
            List<IMatch> searchMatchList = new List<IMatch>();

            // orList collects OR operands, lastIsOr records an OR waiting for its right operand,
            // matchEntry is the literal held back one token, and applyNot marks a pending NOT.
            List<IMatch> orList = null;
            bool lastIsOr = false;
            IMatch matchEntry = null;
            bool applyNot = false;

            while (true)
            {
                Token token = GetNextToken(text_queue);
                // A held literal or OR group is committed when input ends, or when a non-OR token
                // arrives with no OR waiting. For example, "a OR b c" commits the group (a, b)
                // when c arrives, then commits c at the end.
                if (token == null || (token.TType != TokenType.Or && !lastIsOr))
                {
                    // Add OR to combine
                    if (orList == null)
                    {
                        if (matchEntry != null)
                        {
                            searchMatchList.Add(matchEntry);
                        }
                    }
                    else
                    {
                        searchMatchList.Add(new OrGroupMatch(orList));
                        orList = null;
                    }
                    matchEntry = null;
                }

                if (token == null)
                {
                    return searchMatchList;
                }

                switch (token.TType)
                {
                    case TokenType.LiteralText:
                        matchEntry = new EscapedTextMatch(token.Data.ToString());
                        break;
                    case TokenType.Or:
                        {
                            // An OR with nothing before it, as at the start of the text, is
                            // ignored; a further OR after a group, as in "a OR b OR c", keeps
                            // extending the same group.
                            if (matchEntry != null)
                            {
                                if (orList == null) orList = new List<IMatch>();
                                    
                                orList.Add(matchEntry);
                                matchEntry = null;
                                lastIsOr = true;
                            }
                            else if (orList != null)
                            {
                                lastIsOr = true;
                            }
                        }
                        break;
                    case TokenType.Not:
                        // NOT clears lastIsOr, so "a OR NOT b" commits a as an OR group of one
                        // when b arrives, then adds NOT b separately.
                        applyNot = true;
                        lastIsOr = false;
                        break;
                    case TokenType.LBracket:
                        break;
                    case TokenType.RBracket:
                        break;
                }

                // A negated literal goes straight into the list and never joins an OR group; for
                // example, "-fork" yields one NotGroupMatch around fork.
                if (applyNot && matchEntry != null)
                {
                    searchMatchList.Add(new NotGroupMatch(
                        new List<IMatch>(new[] { matchEntry })));
                    applyNot = false;
                    matchEntry = null;
                }

                // Once an OR is waiting, the next literal joins the group at once instead of being
                // held back.
                if (lastIsOr)
                {
                    if (matchEntry != null)
                    {
                        orList.Add(matchEntry);
                        lastIsOr = false;
                        matchEntry = null;
                    }
                }
            }
        }

        private class Token
        {
            public TokenType TType { get; set; }
            public StringBuilder Data { get; set; }
        }

        private enum TokenType
        {
            LBracket = 0,
            RBracket = 1,
            LiteralText = 2,
            Or = 3,
            Not = 4,
        }

        private static Token GetNextToken(Queue<char> text)
        {
            while (true)
            {
                bool inQuotes;
                bool wordAllSymbols;
                StringBuilder word = GetNextWord(text, out inQuotes, out wordAllSymbols);
                if (word == null) return null;
                // Upper-casing makes the operators case-insensitive, so "or" and "not" work; word
                // keeps the original casing for literals.
                string wordString = word.ToString().ToUpperInvariant();
                // Operators and brackets count only outside quotes, so a quoted "OR" is searched
                // for as text.
                if (!inQuotes)
                {
                    if (wordString == "(") continue; // ignore brackets, not needed
                    if (wordString == ")") continue; // ignore brackets, not needed
                    if (wordString == "-" || wordString == "NOT") return new Token() { TType = TokenType.Not };
                    if (wordString == "OR") return new Token() { TType = TokenType.Or };
                }
                if (wordAllSymbols) continue; // Don't add symbols in maches, unless explicityl in quotes

                return new Token()
                           {
                               TType = TokenType.LiteralText,
                               Data = word
                           };
            }
        }

        /// <summary>
        /// Returns the next word, a quoted phrase, or a lone "(", ")" or "-", and returns null once
        /// the queue is empty. inQuotes is true for text ended by a closing quote or by the end of
        /// input inside quotes. wordAllSymbols stays true while every character is a symbol,
        /// punctuation or white space.
        /// </summary>
        private static StringBuilder GetNextWord(
            Queue<char> text, out bool inQuotes, out bool wordAllSymbols)
        {
            inQuotes = false;
            wordAllSymbols = true;
            if (text.Count == 0) return null;
            StringBuilder currentWord = new StringBuilder();
            while (text.Count > 0)
            {
                // Inside quotes, white space is kept, so a quoted "big fork" comes back as one
                // phrase; an empty pair of quotes just leaves quote mode.
                if (inQuotes)
                {
                    char c = text.Dequeue();
                    switch (c)
                    {
                        case '\"':
                        case '“':
                        case '”': // ie, close
                            if (currentWord.Length > 0)
                            {
                                return currentWord;
                            }

                            inQuotes = false;
                            break;
                        default:
                            {
                                currentWord.Append(c);
                                if (wordAllSymbols && !char.IsSymbol(c) &&
                                    !char.IsWhiteSpace(c) && !char.IsPunctuation(c))
                                    wordAllSymbols = false;
                            }
                            break;
                    }
                }
                else
                {
                    // This peeks rather than dequeues so that a quote or bracket ending the
                    // current word stays queued to start the next call.
                    char c = text.Peek();
                    if (char.IsWhiteSpace(c))
                    {
                        text.Dequeue();
                        if (currentWord.Length > 0)
                        {
                            return currentWord;
                        }
                    }
                    else
                    {
                        switch (c)
                        {
                            case '\"':
                            case '“':
                            case '”': // ie, open
                                if (currentWord.Length > 0)
                                {
                                    return currentWord;
                                }

                                text.Dequeue();
                                inQuotes = true;
                                break;
                            case '(':
                            case ')':
                                {
                                    if (currentWord.Length > 0)
                                    {
                                        return currentWord;
                                    }

                                    currentWord.Append(text.Dequeue());
                                    return currentWord;
                                }
                            case '-':
                                {
                                    text.Dequeue();
                                    currentWord.Append(c);
                                    // A leading "-" comes back alone so it can act as NOT, while a
                                    // dash inside a word, as in "e-mail", stays part of that word.
                                    if (currentWord.Length == 1) return currentWord; // - is a word on its own
                                }
                                break;
                            default:
                                {
                                    text.Dequeue();
                                    currentWord.Append(c);
                                    if (wordAllSymbols && !char.IsSymbol(c) && 
                                        !char.IsWhiteSpace(c) && !char.IsPunctuation(c))
                                        wordAllSymbols = false;
                                }
                                break;
                        }
                    }
                }
            }

            if (currentWord.Length > 0)
            {
                return currentWord;
            }

            return null;
        }
    }
}
