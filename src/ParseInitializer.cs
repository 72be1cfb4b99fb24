/*
 * Points the Parse client at the inspector-set hostURL through reflection, then runs the SDK's own
 * initialization.
 */
using UnityEngine;
using System.Reflection;
using System;
using Parse;

public class ParseInitializer : Parse.ParseInitializeBehaviour
{
    [SerializeField]
    public string hostURL;
    public override void Awake()
    {
        var parseAssembly = Assembly.GetAssembly(typeof(ParseInitializeBehaviour));

        //fix to the host
        var parseClientType = parseAssembly.GetType("Parse.ParseClient");
        PropertyInfo hostProp = parseClientType.GetProperty("HostName", BindingFlags.NonPublic | BindingFlags.Static);

        var hosturi = new Uri(hostURL);
        hostProp.SetValue(parseClientType, hosturi, null);

        // Runs only after HostName is replaced, so initialization uses the new host.
        base.Awake();
    }
}
