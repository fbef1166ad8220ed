// Stand-in for Windows PowerShell's runspace API: only the members MDCAdminTool calls.
// Commands are routed to the in-process snap-in stand-in (see Cmdlets.cs).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace System.Management.Automation
{
    /// <summary>Wraps a command result; properties are read from the base object by reflection.</summary>
    public class PSObject
    {
        public PSObject(object obj)
        {
            BaseObject = obj;
            Properties = new PSPropertyCollection(obj);
        }

        public object BaseObject { get; }
        public PSPropertyCollection Properties { get; }

        public override string ToString() => BaseObject.ToString();
    }

    /// <summary>Looks properties up by name, ignoring case. A missing property gives null.</summary>
    public class PSPropertyCollection
    {
        private readonly object baseObject;

        internal PSPropertyCollection(object baseObject) { this.baseObject = baseObject; }

        public PSPropertyInfo this[string name]
        {
            get
            {
                PropertyInfo property = baseObject.GetType().GetProperty(name,
                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property == null || property.GetIndexParameters().Length > 0) return null;
                return new PSPropertyInfo(baseObject, property);
            }
        }
    }

    public class PSPropertyInfo
    {
        private readonly object baseObject;
        private readonly PropertyInfo property;

        internal PSPropertyInfo(object baseObject, PropertyInfo property)
        {
            this.baseObject = baseObject;
            this.property = property;
        }

        public string Name => property.Name;
        public object Value => property.GetValue(baseObject, null);   // read live from the base object
    }

    public class PSSnapInException : Exception
    {
        public PSSnapInException(string message) : base(message) { }
    }

    /// <summary>What a snap-in offers to a runspace: a set of named commands.</summary>
    internal interface ISnapIn
    {
        string Name { get; }
        bool HasCommand(string name);
        List<object> Invoke(string name, IDictionary<string, object> parameters);
    }
}

namespace System.Management.Automation.Runspaces
{
    public class RunspaceConfiguration
    {
        // The snap-ins installed on this "machine".
        private static readonly ISnapIn[] Installed = { new Microsoft.Data.Caching.Commands.CachingSnapIn() };

        internal readonly List<ISnapIn> SnapIns = new List<ISnapIn>();

        private RunspaceConfiguration() { }

        /// <summary>
        /// Starts with no snap-ins at all, whereas PowerShell's Create also loads its built-in
        /// snap-ins.
        /// </summary>
        public static RunspaceConfiguration Create() => new RunspaceConfiguration();

        /// <summary>Throws when the snap-in is not installed; warning stays null otherwise.</summary>
        public void AddPSSnapIn(string name, out PSSnapInException warning)
        {
            warning = null;
            ISnapIn snapIn = Array.Find(Installed, s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
            if (snapIn == null)
            {
                throw new PSSnapInException(string.Format(
                    "The Windows PowerShell snap-in '{0}' is not installed on this machine.", name));
            }
            if (!SnapIns.Contains(snapIn)) SnapIns.Add(snapIn);
        }
    }

    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace(RunspaceConfiguration runspaceConfiguration)
        {
            return new Runspace(runspaceConfiguration);
        }
    }

    public class Runspace
    {
        private bool opened;
        private bool closed;

        internal Runspace(RunspaceConfiguration configuration) { Configuration = configuration; }

        internal RunspaceConfiguration Configuration { get; }
        internal bool IsOpen => opened && !closed;

        /// <summary>
        /// Calling Open again, even after Dispose, raises no error here; PowerShell throws
        /// InvalidRunspaceStateException when the runspace is not in its initial state.
        /// </summary>
        public void Open()
        {
            opened = true;
        }

        /// <summary>
        /// This Runspace does not implement IDisposable, unlike PowerShell's.
        /// </summary>
        public void Dispose() { closed = true; }

        public Pipeline CreatePipeline()
        {
            if (closed) throw new InvalidOperationException("The runspace is closed.");
            return new Pipeline(this);
        }
    }

    public class Pipeline
    {
        private readonly Runspace runspace;
        private bool invoked;

        internal Pipeline(Runspace runspace) { this.runspace = runspace; }

        public CommandCollection Commands { get; } = new CommandCollection();

        /// <summary>
        /// Runs the commands in order and returns all their output. None of the snap-in's commands
        /// take pipeline input, so nothing is passed from one command to the next.
        /// </summary>
        public Collection<PSObject> Invoke()
        {
            if (invoked) throw new InvalidOperationException("The pipeline has already been invoked; a pipeline can be invoked only once.");
            invoked = true;
            if (!runspace.IsOpen) throw new InvalidOperationException("The runspace is not open.");

            Collection<PSObject> output = new Collection<PSObject>();
            // The output of every command is collected, while a PowerShell pipeline returns only
            // the last command's output.
            foreach (Command command in Commands)
            {
                ISnapIn snapIn = runspace.Configuration.SnapIns.Find(s => s.HasCommand(command.CommandText));
                if (snapIn == null)
                {
                    // PowerShell reports an unknown command with CommandNotFoundException instead.
                    throw new InvalidOperationException(string.Format(
                        "The term '{0}' is not recognized as the name of a cmdlet, function, script file, or operable program.",
                        command.CommandText));
                }

                Dictionary<string, object> parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (CommandParameter parameter in command.Parameters)
                {
                    parameters.Add(parameter.Name, parameter.Value);
                }

                foreach (object result in snapIn.Invoke(command.CommandText, parameters))
                {
                    if (result != null) output.Add(new PSObject(result));
                }
            }
            return output;
        }
    }

    public class CommandCollection : Collection<Command> { }

    public class CommandParameterCollection : Collection<CommandParameter> { }

    public class Command
    {
        public Command(string command)
        {
            CommandText = command;
        }

        public string CommandText { get; }
        public CommandParameterCollection Parameters { get; } = new CommandParameterCollection();
    }

    public class CommandParameter
    {
        public CommandParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; }
    }
}
