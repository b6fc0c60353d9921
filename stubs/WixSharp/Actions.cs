// Stand-in for WixSharp (not served here): managed custom actions (DTF) and where they are
// scheduled, written from 005's callers.
using Microsoft.Deployment.WindowsInstaller;

namespace WixSharp
{
    /// <summary>A DTF custom action: a public static method marked [CustomAction].</summary>
    public delegate ActionResult CustomActionMethod(Session session);

    public enum Return
    {
        check,
        ignore
    }

    public enum When
    {
        After,
        Before
    }

    /// <summary>The standard actions managed actions are scheduled against.</summary>
    public enum Step
    {
        LaunchConditions,
        InstallInitialize,
        RemoveExistingProducts,
        InstallFinalize
    }

    public enum Sequence
    {
        InstallExecuteSequence,
        InstallUISequence
    }

    /// <summary>
    /// Runs a custom action method, at a step of a sequence when the condition holds, from the custom actions'
    /// default assembly "%this%" (the running program), which the WiX tools pack (MakeSfxCA) as "%this%.CA.dll"
    /// in the working folder: the file the build program signs before each build.
    /// </summary>
    public class ManagedAction : WixEntity
    {
        public ManagedAction(CustomActionMethod action, Return returnType, When when, Step step, Condition condition)
            : this(action, returnType, when, step, condition, Sequence.InstallExecuteSequence)
        {
        }

        public ManagedAction(CustomActionMethod action, Return returnType, When when, Step step, Condition condition, Sequence sequence)
        {
            MethodName = action.Method.Name;
            AssemblyName = "%this%";
            Return = returnType;
            When = when;
            Step = step;
            Condition = condition;
            Sequence = sequence;
        }

        public string MethodName { get; }
        public string AssemblyName { get; }
        public Return Return { get; }
        public When When { get; }
        public Step Step { get; }
        public Condition Condition { get; }
        public Sequence Sequence { get; }
    }
}
