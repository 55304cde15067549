// Stand-in for .NET Framework's Workflow Foundation 4 runtime (System.Activities). An activity tree
// runs on one thread; it may be shared, since each run keeps its own values in its ActivityContext.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.ServiceModel.Activities;

namespace System.Activities
{
    public abstract class Activity
    {
        public string DisplayName { get; set; }

        internal virtual IEnumerable<Activity> Children => Array.Empty<Activity>();

        internal abstract void Execute(ActivityContext context);
    }

    public class ActivityContext
    {
        // The values of variables, and what a Receive took or a Send got back, for its SendReply or ReceiveReply.
        internal readonly Dictionary<object, object> Values = new Dictionary<object, object>();
        // The messages that the WorkflowServiceHost routed to this instance.
        internal readonly BlockingCollection<ServiceRequest> Messages = new BlockingCollection<ServiceRequest>();
        internal readonly string InstanceId = Guid.NewGuid().ToString("N");
        internal CorrelationHandle Correlation;

        internal ActivityContext() { }
    }

    public abstract class Variable
    {
        public string Name { get; set; }
    }

    public class Variable<T> : Variable
    {
        readonly T defaultValue;

        public Variable() { }

        public Variable(string name, T defaultValue)
        {
            Name = name;
            this.defaultValue = defaultValue;
        }

        public T Get(ActivityContext context) => context.Values.TryGetValue(this, out object value) ? (T)value : defaultValue;

        internal void Set(ActivityContext context, T value) => context.Values[this] = value;
    }

    public abstract class InArgument
    {
        internal abstract object GetValue(ActivityContext context);
    }

    public class InArgument<T> : InArgument
    {
        readonly Func<ActivityContext, T> expression;

        public InArgument(Variable<T> variable) : this(variable.Get) { }

        public InArgument(Func<ActivityContext, T> expression) { this.expression = expression; }

        public static implicit operator InArgument<T>(T constant) => new InArgument<T>(context => constant);

        internal T Get(ActivityContext context) => expression(context);

        internal override object GetValue(ActivityContext context) => Get(context);
    }

    public abstract class OutArgument
    {
        // Sets the value from its text in a message.
        internal abstract void SetText(ActivityContext context, string text);
    }

    public class OutArgument<T> : OutArgument
    {
        readonly Variable<T> variable;

        public OutArgument(Variable<T> variable) { this.variable = variable; }

        internal void Set(ActivityContext context, T value) => variable.Set(context, value);

        internal override void SetText(ActivityContext context, string text) =>
            Set(context, (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture));
    }

    public static class WorkflowInvoker
    {
        public static void Invoke(Activity workflow) => workflow.Execute(new ActivityContext());
    }
}
