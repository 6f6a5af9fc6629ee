/*
 * Parameterless callback signalling that all formatters have been read.
 */
namespace SOLRELIO.Delegates
{
    public delegate void AllFormattersReadCompleteDelegate();
}
