// Stand-in for NativeShare, the device's share sheet: Share prints the file, subject and text.
using System;

public class NativeShare
{
	string mFile, mSubject, mText;

	public NativeShare AddFile(string filePath, string mime) { mFile = filePath; return this; }
	public NativeShare SetSubject(string subject) { mSubject = subject; return this; }
	public NativeShare SetText(string text) { mText = text; return this; }
	public void Share() { Console.WriteLine("[share] file=" + mFile + " subject=" + mSubject + " text=" + mText); }
}
