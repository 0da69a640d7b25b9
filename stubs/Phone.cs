// Stand-ins for the phone's UI thread and camera, which plain net10.0 lacks: a dispatcher that runs each action at
// once, and a media picker whose photo is the image file named by TICKETS_CAMERA (none when unset or missing, as a
// cancelled shot). Install() puts both in place, as the phone's host would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;

namespace Tickets.Stubs;

public class Phone : IDispatcherProvider, IDispatcher, IMediaPicker
{
    public static void Install()
    {
        var phone = new Phone();
        DispatcherProvider.SetCurrent(phone);
        typeof(MediaPicker).GetMethod("SetDefault", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, [phone]);
    }

    public IDispatcher GetForCurrentThread() => this;

    public bool IsDispatchRequired => false;

    public bool Dispatch(Action action)
    {
        action();
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action) => throw new NotSupportedException();

    public IDispatcherTimer CreateTimer() => throw new NotSupportedException();

    public bool IsCaptureSupported => true;

    public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null)
    {
        var path = Environment.GetEnvironmentVariable("TICKETS_CAMERA");
        return Task.FromResult(File.Exists(path) ? new FileResult(path) : null);
    }

    public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => throw new NotSupportedException();

    public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => throw new NotSupportedException();

    public Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options = null) => throw new NotSupportedException();

    public Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => throw new NotSupportedException();

    public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options = null) => throw new NotSupportedException();
}
