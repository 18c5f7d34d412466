namespace Gardalor.GUI
{
    /// <summary>
    /// Visualizer settings of a plugin; ParamsRef is handed as the single constructor argument to
    /// the plugin's transformer type.
    /// </summary>
    public class PluginVisualizerParams
    {
        private readonly object _paramsRef;

        public object ParamsRef
        {
            get { return _paramsRef; }
        }

        public PluginVisualizerParams(object paramsRef)
        {
            _paramsRef = paramsRef;
        }
    }
}
