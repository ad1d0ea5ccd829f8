// Stand-in for the NativeShare plugin (the system share sheet): Share prints what would be shared.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// No system share sheet opens here, and the mime argument to AddFile is ignored.
/// </summary>
public class NativeShare
{
    private readonly List<string> mFiles = new List<string>();
    private string mText = "", mTitle = "", mSubject = "";

    public NativeShare AddFile(string filePath, string mime = null)
    {
        if (!string.IsNullOrEmpty(filePath)) mFiles.Add(filePath);
        return this;
    }

    public NativeShare SetText(string text) { mText = text; return this; }
    public NativeShare SetTitle(string title) { mTitle = title; return this; }
    public NativeShare SetSubject(string subject) { mSubject = subject; return this; }

    public void Share()
    {
        Debug.Log("Share: files=[" + string.Join(", ", mFiles) + "] text=" + mText + " title=" + mTitle + " subject=" + mSubject);
    }
}
