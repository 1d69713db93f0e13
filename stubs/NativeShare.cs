// 分享插件 NativeShare 的替身：这台机器没有系统分享面板，Share() 把要分享的主题、文字和文件路径写到标准输出。
using System;
using System.Collections.Generic;

public class NativeShare {
    private List<string> files = new List<string>();    //要分享的文件
    private string subject;                             //主题
    private string text;                                //文字

    /// <summary>
    /// The mime type is dropped here; the plugin passes it to the system share sheet.
    /// </summary>
    public NativeShare AddFile(string filePath, string mime) {
        files.Add(filePath);
        return this;
    }

    public NativeShare SetSubject(string subject) {
        this.subject = subject;
        return this;
    }

    public NativeShare SetText(string text) {
        this.text = text;
        return this;
    }

    /// <summary>
    /// 打开分享：写出主题、文字和每个文件的路径
    /// </summary>
    public void Share() {
        Console.WriteLine("share subject: " + subject);
        Console.WriteLine("share text: " + text);
        foreach (string file in files)
            Console.WriteLine("share file: " + file);
    }
}
