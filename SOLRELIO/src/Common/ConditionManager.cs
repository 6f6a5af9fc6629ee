/*
 * Evaluates named boolean conditions from the device configuration's condition section against the
 * device's current variable values. The constructor looks up that section once.
 * InitializeConditions walks each condition's expressions, gathers the variable names they compare
 * into an item collection and asks the device to read them. IsConditionValid later builds an
 * expression tree from a condition's first expression, compiles it and runs it. Only Or and
 * EnumEqual definitions become tree nodes; any other kind makes the evaluation throw internally
 * and report false. Dispose releases the section and the gathered items, after which both entry
 * points log and return early.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using System.Reflection;
using System.Windows;
using SOLRELIO.Util;

namespace SOLRELIO.Common
{
    /// <summary>
    /// This class is responsible for defining and validating conditions based on the DPI Configuration.
    /// Consumers can refer the Conditions using <Algorithm name=ConditionName>CondtionValue</Algorithm> configuration tag.
    /// </summary>
    /// <remarks>
    /// While loading this class will initialize all conditional parameters defined based on the configuration file.
    /// </remarks>
    public class ConditionManager : IConditionManager,IDisposable
    {
        #region Protected Data Members

        /// <summary>
        /// Supplies both the condition section and the variables being compared; when null, the
        /// section stays null and InitializeConditions and IsConditionValid stop at that check.
        /// </summary>
        protected Device.IClientDevice _Device;
        /// <summary>
        /// Set only when both the device and its configuration are present. Its children must be
        /// ConditionDefinition objects whose children are ExpressionDefinition objects, as the
        /// foreach casts in InitializeConditions require.
        /// </summary>
        protected Configuration.Section _ConditionSection;
        /// <summary>
        /// Holds the variable names the conditions depend on, one entry per distinct name, filled
        /// by AddItemsToRead and handed to the device read.
        /// </summary>
        protected Data.ItemCollection _ItemsToRead;
        protected Util.ILogger _Log;
        /// <summary>
        /// Key used to find the condition section in the device configuration; it is read once, in
        /// the constructor.
        /// </summary>
        protected string _ConditionSectionName = "conditionSection";

        #endregion Protected Data Members

        #region Constructors & Destructor

        /// <summary>
        /// Condition Manager Constructor.
        /// </summary>
        /// <param name="Device">Interface pointer to IClientDevice.</param>
        /// <param name="logger">Interface pointer to Logger.</param>
        public ConditionManager(Device.IClientDevice Device, Util.ILogger logger)
        {
            _Log = logger;
            _ItemsToRead = new Data.ItemCollection();
            _Device = Device;
            if (_Device != null)
            {
                if (_Device.FDADeviceConfiguration != null)
                {
                   // A configuration without this section leaves the field null, which later calls
                   // treat as nothing to do.
                   _ConditionSection = _Device.FDADeviceConfiguration.GetSection(_ConditionSectionName);
                }
            }
        }

        #endregion Constructors & Destructor

        #region Interface Members

        /// <summary>
        /// Initializes conditional parameter.
        /// </summary>        
        public void InitializeConditions()
        {
            if (_ConditionSection == null)
            {
                _Log.Debug("ConditionManager::InitializeConditions:Failed to initialize conditions, " +
                    "_ConditionSection is not defined in FDA Configurations", LogType.Application);
                return;
            }
            // Iterate through all the conditions
            foreach (ConditionDefinition conditionDefinition in _ConditionSection.Children)
            {
                if (conditionDefinition != null)
                {
                    // Iterate through all the expressions 
                    foreach (ExpressionDefinition expressionDefinition in conditionDefinition.Children)
                    {
                        if (expressionDefinition != null)
                        {
                            ParseAndAddItemsToRead(expressionDefinition);
                        }
                    }
                }
            }

            // The device is asked for a read only when at least one variable was found. _Device
            // cannot be null here, because the section is only ever set when a device exists.
            if (_ItemsToRead.Count > 0)
            {
                // The items are read at high priority in the device's current operation mode. The
                // callback only logs how many results came back, and nothing in this method waits
                // for it.
                _Device.ReadAsync(new OperationContext()
                {
                    Priority = Core.Priorities.High,
                    OperationMode = this._Device.OperationMode
                },_ItemsToRead, new Delegates.DeviceReadCallback(
                (Client.ReadResponse readResult) =>
                {
                    _Log.Debug("ConditionManager::InitializeConditions: Conditional Parameters read result received : " + readResult.ResultCollection.Count.ToString(), LogType.Application);
                }));
            }
        }

        /// <summary>
        /// Checks whether the condition is valid.
        /// </summary>
        /// <param name="name">Condition name.</param>
        /// <returns></returns>
        public bool IsConditionValid(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                _Log.Error("ConditionManager::IsConditionValid:Failed to valid the condition, Argument is null", LogType.Application);
                return false;
            }

            if (_ConditionSection == null)
            {
                _Log.Error("ConditionManager::IsConditionValid:Failed to valid the condition, " +
                    "_ConditionSection is not defined in FDA Configurations", LogType.Application);
                return false;
            }

            // Conditions are found by name. A name with no element behind it, or an element that
            // is not a ConditionDefinition, counts as invalid.
            ConditionDefinition conditionDefinition = _ConditionSection.GetElement(name) as ConditionDefinition;
            if (conditionDefinition == null)
            {
                _Log.Error(string.Format("ConditionManager::IsConditionValid:Failed to valid the condition, " +
                    "Unable to get the condition definition for condition {0}", name), LogType.Application);
                return false;
            }

            // Only the first child of the condition is evaluated. Any further expressions under it
            // are ignored here, although InitializeConditions still gathers their variables.
            ExpressionDefinition expressionDefn = conditionDefinition.Children.ElementAtOrDefault(0) as ExpressionDefinition;
            if (expressionDefn == null)
            {
                _Log.Error(string.Format("ConditionManager::IsConditionValid:Failed to valid the condition, " +
                    "condition {0} doesn't have any expression to valid", name), LogType.Application);
                return false;
            }

            bool resultValue = RunExpression(expressionDefn);
            _Log.Debug("ConditionManager::IsConditionValid: ConditionName : " + name + " Result : " + resultValue.ToString(), LogType.Application);
            return resultValue;
        }

        #endregion Interface Members

        #region Logic
        /// <summary>
        /// Parser the Expression and add all the parameters to read which are developed in Configuration Tag.
        /// The parameters will be read using <Algorithm name=ConditionName>CondtionValue</Algorithm> configureation tag.
        /// </summary>
        /// <param name="exprDefn">Expression definition which is loaded from Configuration</param>
        /// <remarks>Not included the parameters defined under ExpressionOperationDefinition.</remarks>
        private void ParseAndAddItemsToRead(ExpressionDefinition exprDefn)
        {
            if (exprDefn == null)
            {
                _Log.Error("ConditionManager::ParserAndAddItemsToRead:Failed to parse the expression, " + 
                    "argument expression definition is null", LogType.Application);
                return;
            }
            
            // The root itself can be a comparison. It is passed on as a
            // ComparisonExpressionDefinition so that its DependsOn or VarName names the item.
            if (exprDefn is EnumEqualExprDefinition)
            {
                AddItemsToRead(exprDefn as ComparisonExpressionDefinition);
            }
            
            // Direct comparison children are added and not descended into. For any other child,
            // only its own children are recursed into. For Or(EnumEqual A, Or(EnumEqual B,
            // EnumEqual C)), A is added here, and B and C are added when the recursion meets them
            // as roots.
            exprDefn.Children.ToList().ForEach(C =>
            {
                if (C is EnumEqualExprDefinition)
                {
                    AddItemsToRead(C as ComparisonExpressionDefinition);
                    return;
                }
                C.Children.ToList().ForEach(
               
                   (Configuration.IConfigurationElement E) => 
                   { 
                       // Grandchildren that are not ExpressionDefinition objects arrive as null,
                       // which the recursive call logs and skips.
                       ParseAndAddItemsToRead(E as ExpressionDefinition);

                }
               );
            });
        }

        /// <summary>
        /// Adds the parameters to read which used in expression.
        /// </summary>
        /// <param name="exprDefn">Exprssion definition Which is used in Condition Module.</param>
        private void AddItemsToRead(ComparisonExpressionDefinition exprDefn)
        {
            if (exprDefn == null)
            {
                _Log.Error("ConditionManager::AddItemsToRead:Failed to add items to read, " +
                    "argument expression definition is null", LogType.Application);
                return;
            }

            // When DependsOn is set, it names the item to read instead of VarName, while
            // CreateEnumEqualExpression still evaluates VarName.
            String itemName = exprDefn.DependsOn != null ? exprDefn.DependsOn : exprDefn.VarName;
            // Names already present are skipped, so a variable shared by several conditions is
            // read once.
            if (!_ItemsToRead.Contains(itemName))
            {
                _ItemsToRead.Add(new Data.Item(itemName));
            }
        }

        /// <summary>
        /// Executes the lambda expression.
        /// </summary>
        /// <param name="expressionDefinition">Expression definition.</param>
        /// <returns></returns>
        private bool RunExpression(ExpressionDefinition expressionDefinition)
        {
            if (expressionDefinition == null)
            {
                _Log.Error("ConditionManager::RunExpression:Failed to run expression, " +
                    "argument expression definition is null", LogType.Application);
                return false;
            }

            Boolean isValid = false;
            try
            {
                // A null tree, from an unsupported definition or a missing variable, makes
                // Expression.Lambda or Expression.Or throw. That exception, like any other here,
                // is logged and the condition reads as false.
                Expression codeLine = BuildExpression(expressionDefinition);
                // The tree is wrapped in a parameterless lambda and compiled on every call; the
                // values in it are constants fixed when the tree was built.
                Expression<Func<bool>> predicate = Expression.Lambda<Func<bool>>(codeLine);
                Func<bool> res = predicate.Compile();
                isValid = res();
            }
            catch (Exception ex)
            {
                _Log.Exception("ConditionManager::RunExpression:Exception occured while executing the expression : " + expressionDefinition.Name, ex,
                    LogType.Application);
            }

            return isValid;
        }

        /// <summary>
        /// Builds lambda expression
        /// </summary>
        /// <param name="expressionDefn">Expression Definition which should keep in lambda expression.</param>
        /// <returns></returns>
        private Expression BuildExpression(ExpressionDefinition expressionDefn)
        {
            if (expressionDefn == null)
            {
                _Log.Error("ConditionManager::BuildExpression:Failed to build expression, " +
                    "expression definition is null", LogType.Application);
                return null;
            }
            
            Expression binaryExpression = null;
            if (expressionDefn is OrExprDefinition)
            {
                binaryExpression = CreateOrExpression(expressionDefn as OrExprDefinition);
            }
            else if (expressionDefn is EnumEqualExprDefinition)
            {
                binaryExpression = CreateEnumEqualExpression(expressionDefn as EnumEqualExprDefinition);
            }

            return binaryExpression;
        }

        /// <summary>
        /// Creates or Expression tree
        /// </summary>
        /// <param name="expressionDefn">or expression definition.</param>
        /// <returns></returns>
        private Expression CreateOrExpression(OrExprDefinition expressionDefn)
        {
            // The first two children seed the Or, and each later child is folded in from the left:
            // children A, B, C, D give ((A Or B) Or C) Or D. With fewer than two children, a
            // missing operand is null and the resulting throw is caught in RunExpression. On
            // booleans, Expression.Or evaluates both sides with no short circuit.
            Expression binaryExpression = Expression.Or(BuildExpression(expressionDefn.Children.ElementAtOrDefault(0) as ExpressionDefinition),
           BuildExpression(expressionDefn.Children.ElementAtOrDefault(1) as ExpressionDefinition));
            
            if (expressionDefn.Children.Count > 2)
            {
                for (int i = 2; i < expressionDefn.Children.Count; i++)
                {
                    binaryExpression = Expression.Or(binaryExpression, 
                        BuildExpression(expressionDefn.Children.ElementAtOrDefault(i) as ExpressionDefinition));
                }
            }
            return binaryExpression;
        }

        /// <summary>
        /// Creates the enum equal expression tree by reading the parameter. 
        /// </summary>
        /// <param name="expressionDefn">Expression definition value must be defined either in EnumEqualExprDefinition or parameter items.</param>
        /// <returns></returns>
        private Expression CreateEnumEqualExpression(EnumEqualExprDefinition expressionDefn)
        {
            // A variable that cannot be obtained, or that has no value yet, yields a null node, so
            // the whole condition evaluates to false.
            Data.IVariable variable = _Device.GetOrCreateVariable(expressionDefn.VarName);
            if (variable == null)
            {
                _Log.Debug("ConditionManager::CreateEnumEqualExpression : Variable " + expressionDefn.VarName + " is not available. ",
                    LogType.Application);
                return null;
            }
            else
            {
                if (variable.Value == null)
                {
                    _Log.Debug("ConditionManager::CreateEnumEqualExpression : Variable " + variable.Name + " value is null. ",
                        LogType.Application);
                    return null;
                }
            }
            // The comparison is textual: PreCondition is set against the value's ToString result,
            // both as constants, so a match depends on the value's string form at build time.
            string value = variable.Value.ToString();
           return Expression.Equal(Expression.Constant(expressionDefn.PreCondition), Expression.Constant(value)); 
        }

        #endregion Logic

        #region IDisposable

        /// <summary>
        /// Provides explicit instance resource cleanup processing.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Provides explicit instance resource cleanup processing.
        /// </summary>
        /// <param name="disposable">true to release managed resources.</param>
        protected virtual void Dispose(bool disposable)
        {
            // Disposes and nulls the section and the item collection. A second call finds both
            // null and does nothing, and later condition calls stop at their section check.
            if (disposable)
            {
                if (_ConditionSection != null)
                {
                    _ConditionSection.Dispose();
                    _ConditionSection = null;
                }

                if (_ItemsToRead != null)
                {
                    _ItemsToRead.Dispose();
                    _ItemsToRead = null;
                }
            }
        }

        #endregion

    }
}
