/*
 * Evaluates a boolean expression over feature names combined with And, Or and Not.
 * ExpressionParser tokenises the string, and the tokens are read as prefix notation. They are
 * rebuilt into a System.Linq.Expressions tree whose leaves call the feature manager's
 * IsFeatureEnabled, and the tree is compiled and run once. Feature states are read when the
 * compiled delegate runs, not while the tree is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.UI;

namespace SOLRELIO.Feature
{
    public class FeatureExpression : IExpression
    {
        private IFeatureManager _FeatureManager;

        public FeatureExpression(IFeatureManager featureManager)
        {
            _FeatureManager = featureManager;
        }

        private bool IsFeatureEnabled(string name)
        {
            return _FeatureManager.IsFeatureEnabled(name);
        }

        #region IExpression Members
        private bool Resolve(string expressionString)
        {
            Guard.StringNotNullOrEmpty(expressionString, "expressionString");

            ExpressionParser parser = new ExpressionParser(expressionString);
            string[] exprArray = parser.PrefixArray;

            // Wrapping IsFeatureEnabled in an expression lets each leaf be an Invoke node with a
            // constant feature name, so the whole expression compiles into one delegate.
            Expression<Func<string,bool>> IsFeatureName = (name) => IsFeatureEnabled(name);

            Stack<string> optStack = new Stack<string>();
            Stack<Expression> exprStack = new Stack<Expression>();

            // Walking the prefix tokens from the end turns evaluation into a stack machine:
            // operands are pushed, and each operator pops the operands that followed it. For "Or
            // Not A B" the walk pushes B, pushes A, replaces A with Not(A), then builds
            // OrElse(Not(A), B). An operator with too few operands makes Stack.Pop throw
            // InvalidOperationException.
            foreach (string expr in exprArray.Reverse())
            {
                switch(expr)
                {
                    case "And":
                        {
                            // The first pop is the operand that came first after the operator, so
                            // operand order is kept. AndAlso and OrElse short-circuit, so the
                            // second feature is not checked when the first already decides the
                            // result.
                            Expression left = exprStack.Pop();
                            Expression right = exprStack.Pop();
                            exprStack.Push(Expression.AndAlso(left, right));
                        }
                        continue;
                    case "Or":
                        {
                            Expression left = exprStack.Pop();
                            Expression right = exprStack.Pop();
                            exprStack.Push(Expression.OrElse(left, right));
                        }
                        continue;
                    case "Not":
                        exprStack.Push(Expression.Not(exprStack.Pop()));
                        continue;
                    default:
                        break;
                }
                if (optStack.Count > 0 && optStack.Peek() == "Not")
                {
                    optStack.Pop();
                    Expression ex1 = Expression.Invoke(IsFeatureName, Expression.Constant(expr));
                    Expression newExpr = Expression.Not(ex1);

                    exprStack.Push(newExpr);
       
                }
                else
                {
                    Expression ex = Expression.Invoke(IsFeatureName, Expression.Constant(expr));

                    exprStack.Push(ex);
                }
            }

            while (optStack.Count != 0)
            {
                string op = optStack.Pop();

                switch (op)
                {
                    case "And":
                        {
                            Expression entity1 = exprStack.Pop();
                            Expression entity2 = exprStack.Pop();
                            Expression andExpr = Expression.AndAlso(entity2, entity1);
                            exprStack.Push(andExpr);
                        }
                        break;
                    case "Or":
                        {
                            Expression entity1 = exprStack.Pop();
                            Expression entity2 = exprStack.Pop();
                            Expression orExpr = Expression.OrElse(entity2, entity1);
                            exprStack.Push(orExpr);
                        }
                        break;
                    case "Not":
                        {
                            Expression entity = exprStack.Pop();
                            Expression expr = Expression.Not(entity);
                            exprStack.Push(expr);
                        }
                        break;
                    default:
                        break;
                }
            }
            {
                // The top of the stack holds the complete expression; if no operand was ever
                // pushed, this Pop throws.
                Expression entity = exprStack.Pop();
                Expression<Func<bool>> expr = Expression.Lambda<Func<bool>>(entity);
                return expr.Compile()();
            }
        }
        /// <summary>
        /// Each call parses, builds and compiles again, so nothing is cached between evaluations of
        /// the same string.
        /// </summary>
        public bool Evaluate(string expression)
        {
            return Resolve(expression);
        }

        #endregion
    }
}
