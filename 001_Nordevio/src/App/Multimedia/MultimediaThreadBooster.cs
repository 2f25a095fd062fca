/*
 * Raises the calling thread's priority and registers it with the Windows multimedia class
 * scheduler, ignoring any failure in either step.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace App.Multimedia
{
    // Thread scheduling tweaks in one place.
    internal static class MultimediaThreadBooster
    {
        [DllImport("avrt.dll", EntryPoint = "AvSetMmThreadCharacteristics", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern nint AvSetMmThreadCharacteristics([MarshalAs(UnmanagedType.LPWStr)] string taskName, ref uint taskIndex);

        public static void BoostAudioThread()
        {
            try { Thread.CurrentThread.Priority = ThreadPriority.Highest; } catch { }
            // The task name comes from the resource string table, and a zero taskIndex asks the
            // scheduler to assign a new index.
            try { uint taskIndex = 0; AvSetMmThreadCharacteristics(Resources.StringTable.LoadString5268(), ref taskIndex); } catch { }
        }
    }
}
