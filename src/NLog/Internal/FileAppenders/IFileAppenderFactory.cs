/*
 * Abstracts opening a file appender for a named file with its creation parameters.
 */
namespace NLog.Internal.FileAppenders
{
   internal interface IFileAppenderFactory
    {
        BaseFileAppender Open(string fileName, ICreateFileParameters parameters);
    }
}
