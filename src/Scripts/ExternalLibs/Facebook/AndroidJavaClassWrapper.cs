/*
 * Wraps static method calls on an Android Java class, either typed or void.
 */
namespace Facebook.Unity.Mobile.Android
{
    using UnityEngine;

    internal interface IAndroidJavaClass
    {
        T CallStatic<T>(string methodName);

        void CallStatic(string methodName, params object[] args);
    }
}
