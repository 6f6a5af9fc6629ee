namespace SOLRELIO.Feature
{
    /// <summary>
    /// Evaluate Expression
    /// </summary>
    public interface IExpression
    {
        /// <summary>
        /// Evaluate: Evaluate method is used to evaluate expression.
        /// </summary>
        /// <param name="expression"></param>
        bool Evaluate(string expression);
    }
}
