// Stand-in for CUDLR console: names a static method as a console command, with its help line.
using System;

namespace CUDLR
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CommandAttribute : Attribute
    {
        public string m_command;
        public string m_help;
        public bool m_runOnMainThread;

        public CommandAttribute(string cmd, string help, bool runOnMainThread = true)
        {
            m_command = cmd;
            m_help = help;
            m_runOnMainThread = runOnMainThread;
        }
    }
}
