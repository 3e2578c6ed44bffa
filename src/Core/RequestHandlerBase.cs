using Autodesk.Revit.UI;

namespace RequestHandlers
{
    /// <summary>
    /// Runs a window's request in Revit's API context: Raise keeps the request, Revit then calls Execute.
    /// </summary>
    public abstract class RequestHandlerBase<T> : IExternalEventHandler
    {
        private readonly ExternalEvent externalEvent;
        private T request;

        protected RequestHandlerBase()
        {
            externalEvent = ExternalEvent.Create(this);
        }

        public void Raise(T request)
        {
            this.request = request;
            externalEvent.Raise();
        }

        public void Execute(UIApplication app)
        {
            Handle(app, request);
        }

        public abstract void Handle(UIApplication uiApp, T request);

        public string GetName()
        {
            return GetType().Name;
        }
    }
}
