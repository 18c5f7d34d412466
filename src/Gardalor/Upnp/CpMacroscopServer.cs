using System;
using System.Collections;

namespace Gardalor.Upnp
{
    public class CpMacroscopServer
    {
        public static string SERVICE_NAME = "urn:schemas-upnp-org:service:MacroscopServer:";

        internal Intel.UPNP.UPnPService Service;
        /// <summary>
        /// Get the underlying <see cref="Intel.UPNP.UPnPService"/> instance.
        /// </summary>
        public Intel.UPNP.UPnPService GetUPnPService()
        {
            return (Service);
        }

        /// <summary>
        /// Version of the remote service
        /// </summary>
        public double VERSION
        {
            get
            {
                // Parsed with the invariant culture, so a version such as "1.0" reads the same
                // whatever the thread's decimal separator.
                return (Double.Parse(Service.Version, System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        public delegate void SubscribeHandler(CpMacroscopServer sender, bool Success);
        /// <summary>
        /// Called when a subscribe request succeeds or fails.
        /// </summary>
        public event SubscribeHandler OnSubscribe;

        /// <summary>
        /// Synchronized so that values can be set and read from several threads.
        /// </summary>
        private Hashtable UnspecifiedTable = Hashtable.Synchronized(new Hashtable());
        /// <summary>
        /// WeakEvent holds its subscribers weakly, so a handler whose owner is collected stops
        /// receiving results.
        /// </summary>
        private Intel.Utilities.WeakEvent OnResult_get1_Event = new Intel.Utilities.WeakEvent();
        public delegate void Delegate_OnResult_get1(CpMacroscopServer sender, string str3, string str4, byte[] byte2, byte[] res2, Intel.UPNP.UPnPInvokeException e, Object _Tag);

        /// <summary>
        /// Called when an invoke request completes for "get1".
        /// </summary>
        public event Delegate_OnResult_get1 OnResult_get1
        {
            add
            {
                OnResult_get1_Event.Register(value);
            }
            remove
            {
                OnResult_get1_Event.UnRegister(value);
            }
        }

        private Intel.Utilities.WeakEvent OnResult_set1_Event = new Intel.Utilities.WeakEvent();
        public delegate void Delegate_OnResult_set1(CpMacroscopServer sender, byte[] byte1, byte[] res1, Intel.UPNP.UPnPInvokeException e, Object _Tag);

        /// <summary>
        /// Called when an invoke request completes for "set1".
        /// </summary>
        public event Delegate_OnResult_set1 OnResult_set1
        {
            add
            {
                OnResult_set1_Event.Register(value);
            }
            remove
            {
                OnResult_set1_Event.UnRegister(value);
            }
        }

        public CpMacroscopServer(Intel.UPNP.UPnPService s)
        {
            Service = s;
            // The handler is removed in Dispose; without that the service keeps this wrapper
            // alive.
            Service.OnSubscribe += new Intel.UPNP.UPnPService.UPnPEventSubscribeHandler(_subscribe_sink);
        }

        public void Dispose()
        {
            // Removing a new delegate works because delegates with the same target and method
            // compare equal.
            Service.OnSubscribe -= new Intel.UPNP.UPnPService.UPnPEventSubscribeHandler(_subscribe_sink);
            OnSubscribe = null;
        }

        public void _subscribe(int Timeout)
        {
            Service.Subscribe(Timeout, null);
        }
        protected void _subscribe_sink(Intel.UPNP.UPnPService sender, bool OK)
        {
            if (OnSubscribe != null)
            {
                OnSubscribe(this, OK);
            }
        }

        /// <summary>
        /// Allows the caller to set an OPAQUE unspecified variable, that will be ignored by
        /// the <see cref="CpMacroscopServer"/>, but can be obtained back when events fire.
        /// </summary>
        /// <param name="EnumType">The event to set the unspecified value for</param>
        /// <param name="val">OPAQUE value</param>
        public void SetUnspecifiedValue(string EnumType, string val)
        {
            // Keys are scoped per thread, so a value set on one thread cannot be read back on
            // another; a hash code is not guaranteed to be unique per thread.
            string key = System.Threading.Thread.CurrentThread.GetHashCode().ToString() + ":" + EnumType;
            UnspecifiedTable[key] = val;
        }
        /// <summary>
        /// Gets a previously set OPAQUE unspecified value
        /// </summary>
        /// <param name="EnumType">The event to recover the set value.</param>
        /// <returns>The unspecified value, or "" if one was not previously set.</returns>
        public string GetUnspecifiedValue(string EnumType)
        {
            string key = System.Threading.Thread.CurrentThread.GetHashCode().ToString() + ":" + EnumType;
            // An unset key returns an empty string, never null.
            if (!UnspecifiedTable.ContainsKey(key))
            {
                return "";
            }
            return (string)UnspecifiedTable[key];
        }

        /// <summary>
        /// Gets the value of the state variable 'b2'.
        /// </summary>
        public byte[] b2
        {
            get
            {
                return ((byte[])(Service.GetStateVariable("b2")));
            }
        }
        /// <summary>
        /// Gets the value of the state variable 's4'.
        /// </summary>
        public string s4
        {
            get
            {
                return ((string)(Service.GetStateVariable("s4")));
            }
        }
        /// <summary>
        /// Gets the value of the state variable 'r1'.
        /// </summary>
        public byte[] r1
        {
            get
            {
                return ((byte[])(Service.GetStateVariable("r1")));
            }
        }
        /// <summary>
        /// Gets the value of the state variable 'r2'.
        /// </summary>
        public byte[] r2
        {
            get
            {
                return ((byte[])(Service.GetStateVariable("r2")));
            }
        }
        /// <summary>
        /// Gets the value of the state variable 'b1'.
        /// </summary>
        public byte[] b1
        {
            get
            {
                return ((byte[])(Service.GetStateVariable("b1")));
            }
        }
        /// <summary>
        /// Gets the value of the state variable 's3'.
        /// </summary>
        public string s3
        {
            get
            {
                return ((string)(Service.GetStateVariable("s3")));
            }
        }

        /// <summary>
        /// Indicates if the remote device implements the state variable 'b2'.
        /// </summary>
        public bool HasStateVariable_b2
        {
            get
            {
                if (Service.GetStateVariableObject("b2") == null) { return (false); }
                return (true);
            }
        }
        /// <summary>
        /// Indicates if the remote device implements the state variable 's4'.
        /// </summary>
        public bool HasStateVariable_s4
        {
            get
            {
                if (Service.GetStateVariableObject("s4") == null) { return (false); }
                return (true);
            }
        }
        /// <summary>
        /// Indicates if the remote device implements the state variable 'r1'.
        /// </summary>
        public bool HasStateVariable_r1
        {
            get
            {
                if (Service.GetStateVariableObject("r1") == null) { return (false); }
                return (true);
            }
        }
        /// <summary>
        /// Indicates if the remote device implements the state variable 'r2'.
        /// </summary>
        public bool HasStateVariable_r2
        {
            get
            {
                if (Service.GetStateVariableObject("r2") == null) { return (false); }
                return (true);
            }
        }
        /// <summary>
        /// Indicates if the remote device implements the state variable 'b1'.
        /// </summary>
        public bool HasStateVariable_b1
        {
            get
            {
                if (Service.GetStateVariableObject("b1") == null) { return (false); }
                return (true);
            }
        }
        /// <summary>
        /// Indicates if the remote device implements the state variable 's3'.
        /// </summary>
        public bool HasStateVariable_s3
        {
            get
            {
                if (Service.GetStateVariableObject("s3") == null) { return (false); }
                return (true);
            }
        }

        /// <summary>
        /// Indicates if the remote device implements 'get1'
        /// </summary>
        public bool HasAction_get1
        {
            get
            {
                if (Service.GetAction("get1") == null) { return (false); }
                return (true);
            }
        }
        /// <summary>
        /// Invokes the "get1" action on the remote device
        /// Synchronous Invocation (blocks until complete)
        /// </summary>
        /// <param name="str3">str3</param>
        /// <param name="str4">str4</param>
        /// <param name="byte2">byte2</param>
        /// <param name="res2">res2</param>
        public void Sync_get1(string str3, string str4, out byte[] byte2, out byte[] res2)
        {
            Intel.UPNP.UPnPArgument[] args = new Intel.UPNP.UPnPArgument[4];
            args[0] = new Intel.UPNP.UPnPArgument("str3", str3);
            args[1] = new Intel.UPNP.UPnPArgument("str4", str4);
            // Output arguments go out as empty placeholders, and the results replace their
            // DataValue after the call.
            args[2] = new Intel.UPNP.UPnPArgument("byte2", "");
            args[3] = new Intel.UPNP.UPnPArgument("res2", "");

            Service.InvokeSync("get1", args);
            // Assigning to str3 and str4 only changes local copies, since they are not ref
            // parameters.
            str3 = (string)args[0].DataValue;
            str4 = (string)args[1].DataValue;
            byte2 = (byte[])args[2].DataValue;
            res2 = (byte[])args[3].DataValue;
        }
        /// <summary>
        /// Invokes the "get1" action on the remote device
        /// </summary>
        /// <param name="str3">str3</param>
        /// <param name="str4">str4</param>
        public void get1(string str3, string str4)
        {
            get1(str3, str4, null, null);
        }
        /// <summary>
        /// Invokes the "get1" action on the remote device
        /// This form is used to register for asynchronous invocation results
        /// </summary>
        /// <param name="str3">str3</param>
        /// <param name="str4">str4</param>
        /// <param name="_Tag">User State Variable</param>
        /// <param name="_Callback">Delegate to receive invocation results</param>
        public void get1(string str3, string str4, Object _Tag, Delegate_OnResult_get1 _Callback)
        {
            Intel.UPNP.UPnPArgument[] args = new Intel.UPNP.UPnPArgument[4];
            args[0] = new Intel.UPNP.UPnPArgument("str3", str3);
            args[1] = new Intel.UPNP.UPnPArgument("str4", str4);
            args[2] = new Intel.UPNP.UPnPArgument("byte2", "");
            args[3] = new Intel.UPNP.UPnPArgument("res2", "");

            // The tag and callback travel together as a two-element array that the sinks unpack as
            // index 0 and 1.
            Service.InvokeAsync("get1", args, new Object[] { _Tag, _Callback }, new Intel.UPNP.UPnPService.UPnPServiceInvokeHandler(Sink_get1), new Intel.UPNP.UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_get1));
        }
        private void Sink_get1(Intel.UPNP.UPnPService sender, String MethodName, Intel.UPNP.UPnPArgument[] Args, Object RetVal, Object _Tag)
        {
            object[] OtherData = (object[])_Tag;
            // An explicit callback takes precedence; the OnResult_get1 event fires only when no
            // callback was given.
            if (OtherData[1] != null)
            {
                ((Delegate_OnResult_get1)OtherData[1])(this, (string)Args[0].DataValue, (string)Args[1].DataValue, (byte[])Args[2].DataValue, (byte[])Args[3].DataValue, null, OtherData[0]);
            }
            else
            {
                OnResult_get1_Event.Fire(this, (string)Args[0].DataValue, (string)Args[1].DataValue, (byte[])Args[2].DataValue, (byte[])Args[3].DataValue, null, OtherData[0]);
            }
        }
        private void Error_Sink_get1(Intel.UPNP.UPnPService sender, String MethodName, Intel.UPNP.UPnPArgument[] Args, Intel.UPNP.UPnPInvokeException e, Object _Tag)
        {
            object[] OtherData = (object[])_Tag;
            if (OtherData[1] != null)
            {
                ((Delegate_OnResult_get1)OtherData[1])(this, (string)Args[0].DataValue, (string)Args[1].DataValue, (byte[])Intel.UPNP.UPnPService.CreateObjectInstance(typeof(byte[]), null), (byte[])Intel.UPNP.UPnPService.CreateObjectInstance(typeof(byte[]), null), e, OtherData[0]);
            }
            else
            {
                OnResult_get1_Event.Fire(this, (string)Args[0].DataValue, (string)Args[1].DataValue, (byte[])Intel.UPNP.UPnPService.CreateObjectInstance(typeof(byte[]), null), (byte[])Intel.UPNP.UPnPService.CreateObjectInstance(typeof(byte[]), null), e, OtherData[0]);
            }
        }
        /// <summary>
        /// Indicates if the remote device implements 'set1'
        /// </summary>
        public bool HasAction_set1
        {
            get
            {
                if (Service.GetAction("set1") == null) { return (false); }
                return (true);
            }
        }
        /// <summary>
        /// Invokes the "set1" action on the remote device
        /// Synchronous Invocation (blocks until complete)
        /// </summary>
        /// <param name="byte1">byte1</param>
        /// <param name="res1">res1</param>
        public void Sync_set1(byte[] byte1, out byte[] res1)
        {
            Intel.UPNP.UPnPArgument[] args = new Intel.UPNP.UPnPArgument[2];
            args[0] = new Intel.UPNP.UPnPArgument("byte1", byte1);
            args[1] = new Intel.UPNP.UPnPArgument("res1", "");

            Service.InvokeSync("set1", args);
            // Assigning to byte1 has no effect for the caller because the parameter is passed by
            // value.
            byte1 = (byte[])args[0].DataValue;
            res1 = (byte[])args[1].DataValue;
        }
        /// <summary>
        /// Invokes the "set1" action on the remote device
        /// </summary>
        /// <param name="byte1">byte1</param>
        public void set1(byte[] byte1)
        {
            set1(byte1, null, null);
        }
        /// <summary>
        /// Invokes the "set1" action on the remote device
        /// This form is used to register for asynchronous invocation results
        /// </summary>
        /// <param name="byte1">byte1</param>
        /// <param name="_Tag">User State Variable</param>
        /// <param name="_Callback">Delegate to receive invocation results</param>
        public void set1(byte[] byte1, Object _Tag, Delegate_OnResult_set1 _Callback)
        {
            Intel.UPNP.UPnPArgument[] args = new Intel.UPNP.UPnPArgument[2];
            args[0] = new Intel.UPNP.UPnPArgument("byte1", byte1);
            args[1] = new Intel.UPNP.UPnPArgument("res1", "");

            Service.InvokeAsync("set1", args, new Object[] { _Tag, _Callback }, new Intel.UPNP.UPnPService.UPnPServiceInvokeHandler(Sink_set1), new Intel.UPNP.UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_set1));
        }
        private void Sink_set1(Intel.UPNP.UPnPService sender, String MethodName, Intel.UPNP.UPnPArgument[] Args, Object RetVal, Object _Tag)
        {
            object[] OtherData = (object[])_Tag;
            // An explicit callback takes precedence; the OnResult_set1 event fires only when no
            // callback was given.
            if (OtherData[1] != null)
            {
                ((Delegate_OnResult_set1)OtherData[1])(this, (byte[])Args[0].DataValue, (byte[])Args[1].DataValue, null, OtherData[0]);
            }
            else
            {
                OnResult_set1_Event.Fire(this, (byte[])Args[0].DataValue, (byte[])Args[1].DataValue, null, OtherData[0]);
            }
        }
        private void Error_Sink_set1(Intel.UPNP.UPnPService sender, String MethodName, Intel.UPNP.UPnPArgument[] Args, Intel.UPNP.UPnPInvokeException e, Object _Tag)
        {
            object[] OtherData = (object[])_Tag;
            if (OtherData[1] != null)
            {
                ((Delegate_OnResult_set1)OtherData[1])(this, (byte[])Args[0].DataValue, (byte[])Intel.UPNP.UPnPService.CreateObjectInstance(typeof(byte[]), null), e, OtherData[0]);
            }
            else
            {
                OnResult_set1_Event.Fire(this, (byte[])Args[0].DataValue, (byte[])Intel.UPNP.UPnPService.CreateObjectInstance(typeof(byte[]), null), e, OtherData[0]);
            }
        }
    }
}
