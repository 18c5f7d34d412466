using System;
using System.Threading;
using Gardalor;
using Config = Gardalor.Config;
using ConfigProviding = Gardalor.ConfigProviding;

public class WarningState
{
    bool _hasWarning;
    string _warning;

    public WarningState(bool hasWarning, string warning)
    {
        HasWarning = hasWarning;
        Warning = warning;
    }

    public bool HasWarning
    {
        get => _hasWarning;
        private set => _hasWarning = value;
    }

    public string Warning
    {
        get => _warning;
        private set => _warning = value;
    }
}
