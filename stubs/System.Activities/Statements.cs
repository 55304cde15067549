// Stand-in for .NET Framework's WF 4 statements (System.Activities.Statements) that Back end uses.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Activities.Statements
{
    public class Sequence : Activity
    {
        /// <summary>
        /// Variables is never read: any activity may use any Variable here, unlike WF, which
        /// requires it to be declared in scope.
        /// </summary>
        public Collection<Variable> Variables { get; } = new Collection<Variable>();

        public Collection<Activity> Activities { get; } = new Collection<Activity>();

        internal override IEnumerable<Activity> Children => Activities;

        internal override void Execute(ActivityContext context)
        {
            foreach (Activity activity in Activities)
                activity.Execute(context);
        }
    }

    public class WriteLine : Activity
    {
        public InArgument<string> Text { get; set; }

        internal override void Execute(ActivityContext context) => Console.WriteLine(Text.Get(context));
    }

    public class Assign<T> : Activity
    {
        public InArgument<T> Value { get; set; }

        public OutArgument<T> To { get; set; }

        internal override void Execute(ActivityContext context) => To.Set(context, Value.Get(context));
    }
}
