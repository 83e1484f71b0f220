/*
 * Declares the callback signatures for plain notification, an exception, and percentage progress.
 */
using System;
using System.Timers;

namespace BELLERIA.Runtime.LegacyBFP
{
    public delegate void NotifyHandler();
    public delegate void ErrorHandler(Exception e);
    public delegate void ProgressChangeHandler(int iPercentage);
}
