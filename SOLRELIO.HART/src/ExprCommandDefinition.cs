/*
 * Marks an expression entry in configuration as its own element type, adding no members.
 */
using SOLRELIO.Configuration;

namespace SOLRELIO.HART
{
    public class ExprCommandDefinition : ConfigurationElement
    {
        public ExprCommandDefinition()
        { 
        
        }
    }
}
