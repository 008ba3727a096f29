// Stand-in for Firebase Analytics (Firebase cannot be had here): each call prints the event and its parameters.
using System;
using UnityEngine;

public static class FirebaseAnalytics
{
    public static void Init() => Debug.Log("Firebase: init");

    public static void LogEvent(string name, params Parameter[] parameters) =>
        Debug.Log($"Firebase: event {name}({string.Join(", ", (object[])parameters)})");

    public class Parameter
    {
        private readonly string _name;
        private readonly object _value;

        public Parameter(string name, object value)
        {
            _name = name;
            _value = value;
        }

        public override string ToString() => FormattableString.Invariant($"{_name}={_value}");
    }
}
