// Stands in for Xamarin.Essentials MainThread: runs the action at once on the calling thread.
using System;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) => action();
    }
}
