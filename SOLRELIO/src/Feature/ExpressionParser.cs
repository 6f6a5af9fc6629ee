/*
 * Turns an infix feature expression built from And, Or, Not, parentheses and feature names into
 * prefix order, and records each feature name it meets. Parse reverses the space-separated tokens
 * and runs a stack-based conversion over them, with Not binding tighter than And and And tighter
 * than Or. It then reverses the output again. The string constructor runs Parse at once, so
 * PrefixArray and FeatureList are ready afterwards; the default constructor leaves both null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLRELIO.Feature
{
    /// <summary>
    /// Provides ExpressionParser collection abstraction.
    /// </summary>
    public class ExpressionParser
    {
        #region Public Properties

        /// <summary>
        /// Holds Prefix Array
        /// </summary>
        public string[] PrefixArray
        {
            get
            {
                return _PrefixArray;
            }
        }

        /// <summary>
        /// Holds Feature List
        /// </summary>
        public List<string> FeatureList
        {
            get
            {
                return _FeatureList;
            }
        }

        #endregion Public Properties

        #region Protected Data Members

        /// <summary>
        /// Holds Prefix Array
        /// </summary>
        protected string[] _PrefixArray;

        #endregion Protected Data Members

        #region Private Data members

        /// <summary>
        /// Expression value
        /// </summary>
        private string _expression;

        /// <summary>
        /// Features List
        /// </summary>
        private List<string> _FeatureList;
        #endregion Private Data members

        #region Constructors and Destructors


        /// <summary>
        /// Default Constructor.
        /// </summary>
        public ExpressionParser()
        {
        }

        /// <summary>
        /// This parser splits and organizes any condition expression provided during the run time.
        /// </summary>
        /// <param name="expression">Expression to be evaluated.</param>
        /// <example>Example: ("Feature1 And Feature2") Or Not("Feature2 And Feature3"). </example>
        public ExpressionParser(string expression)
        {
            _expression = expression;

            Parse();
        }

        #endregion Constructors and Destructors

        #region Logic

        /// <summary>
        /// This splits and organizes any condition expression provided during the run time.
        /// </summary>
        /// <example>Example: ("Feature1 And Feature2") Or Not("Feature2 And Feature3"). </example>
        internal void Parse()
        {
            // Parse needs _expression to be set, which only the string constructor does; each run
            // starts a fresh feature list.
            _FeatureList = new List<string>();
            // Parentheses are padded with spaces so that splitting on spaces makes each one its
            // own token: "(A Or B)" becomes "(", "A", "Or", "B", ")".
            _expression = _expression.Replace("(", " ( ");
            _expression = _expression.Replace(")", " ) ");
            string[] splittedString = _expression.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Scanning backwards and reversing the result yields prefix order. "A Or B And C" is
            // scanned as C, And, B, Or, A and produces C B And A Or. Reversed, that is Or A And B
            // C, so the And pair becomes the right operand of Or.
            Array.Reverse(splittedString);

            Stack<string> stack = new Stack<string>();
            List<string> tempPrefixArray = new List<string>();

            foreach (string str in splittedString)
            {
                switch (str)
                {
                    // Seen backwards, "(" closes a group: stacked operators go to the output until
                    // the matching ")" is found and dropped.
                    case "(":
                        bool foundClosingBracket = false;
                        while (!foundClosingBracket && stack.Count > 0)
                        {
                            string subStack = stack.Pop();
                            if (subStack == ")")
                            {
                                foundClosingBracket = true;
                                continue;
                            }
                            tempPrefixArray.Add(subStack);
                        }
                        break;
                    // Seen backwards, ")" opens a group and stays on the stack as a marker.
                    case ")":
                        stack.Push(str);
                        break;
                    case "And":
                        // A pending Not on top of the stack is emitted before And is pushed, so
                        // Not binds tighter than And.
                        if (stack.Count > 0 && stack.Peek() == "Not")
                        {
                            string subStack = stack.Pop();
                            tempPrefixArray.Add(subStack);
                        }
                        stack.Push(str);
                        break;
                    case "Or":
                        if (stack.Count > 0)
                        {
                            // Or has the lowest precedence: each And and Not on top of the stack
                            // goes out before it, stopping at a ")" or another Or.
                            while (stack.Count > 0 && (stack.Peek() == "And" || stack.Peek() == "Not"))
                            {
                                string subStack = stack.Pop();
                                tempPrefixArray.Add(subStack);
                            }
                        }
                        stack.Push(str);
                        break;
                    case "Not":
                        stack.Push(str);
                        break;
                    // Operator matching is case-sensitive, so any other token, lower-case "and"
                    // included, is a feature name. Names are recorded in reverse order of
                    // appearance, and repeats are kept.
                    default:
                        _FeatureList.Add(str);
                        tempPrefixArray.Add(str);
                        break;
                }
            }

            // Operators still on the stack after the scan are emitted in pop order.
            while (stack.Count != 0)
            {
                string temp = stack.Pop();
                tempPrefixArray.Add(temp);
            }

            _PrefixArray = tempPrefixArray.ToArray();
            Array.Reverse(_PrefixArray);
        }

        #endregion Logic
    }
}
