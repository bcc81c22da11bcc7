// Stand-in for the phone's System.Windows.Deployment: the running app, through which the UI
// thread's Dispatcher is reached.
using System.Windows.Threading;

namespace System.Windows
{
    public class Deployment
    {
        private static readonly Deployment current = new Deployment();
        private readonly Dispatcher dispatcher = new Dispatcher();

        public static Deployment Current
        {
            get { return current; }
        }

        public Dispatcher Dispatcher
        {
            get { return this.dispatcher; }
        }
    }
}
