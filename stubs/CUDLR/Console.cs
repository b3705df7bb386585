// Stand-in for CUDLR console: finds the [Command] methods of the loaded assemblies and runs a typed command line by its name; keeps the console's output.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace CUDLR
{
    public static class Console
    {
        public static readonly List<string> Output = new List<string>();

        private static Dictionary<string, MethodInfo> commands;

        /// <summary>The line goes to the console's output, and to the engine log when unityLog is set.</summary>
        public static void Log(string str, bool unityLog = false)
        {
            Output.Add(str);
            if (unityLog)
            {
                Debug.Log(str);
            }
        }

        /// <summary>
        /// The first word names the command (any case); the other words are its arguments, handed
        /// to a method that takes a string[].
        /// </summary>
        public static void Run(string commandLine)
        {
            string[] words = (commandLine ?? string.Empty).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }
            Output.Add("> " + commandLine);
            if (!Commands().TryGetValue(words[0].ToLowerInvariant(), out MethodInfo method))
            {
                Log("command not found: " + words[0]);
                return;
            }
            string[] args = words.Skip(1).ToArray();
            try
            {
                method.Invoke(null, method.GetParameters().Length == 0 ? null : new object[] { args });
            }
            catch (TargetInvocationException e)
            {
                // As the engine's console does: the command's exception is logged and the game goes on.
                Log(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
        }

        private static Dictionary<string, MethodInfo> Commands()
        {
            if (commands != null)
            {
                return commands;
            }
            commands = new Dictionary<string, MethodInfo>();
            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            AssemblyName self = typeof(CommandAttribute).Assembly.GetName();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Only assemblies that can hold commands: others may carry attributes that do not load.
                if (assembly != typeof(CommandAttribute).Assembly && !assembly.GetReferencedAssemblies().Any(a => a.Name == self.Name))
                {
                    continue;
                }
                foreach (Type type in LoadableTypes(assembly))
                {
                    foreach (MethodInfo method in type.GetMethods(flags))
                    {
                        ParameterInfo[] parameters = method.GetParameters();
                        bool callable = parameters.Length == 0 || (parameters.Length == 1 && parameters[0].ParameterType == typeof(string[]));
                        foreach (CommandAttribute command in method.GetCustomAttributes<CommandAttribute>())
                        {
                            if (callable)
                            {
                                commands[command.m_command.ToLowerInvariant()] = method;
                            }
                        }
                    }
                }
            }
            return commands;
        }

        private static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
