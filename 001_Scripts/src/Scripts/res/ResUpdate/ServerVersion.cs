using System;
using System.Collections.Generic;
using LitJson;
using System.Reflection;

// 扩展版本信息
[Serializable]
[Obfuscation(Exclude = true)]
public class ServerVersion
{
    // 最新版本
    public string appVersion = string.Empty;
    // 最新资源库
    public string resVersion = string.Empty;
    // 游戏下载最新链接
    public string appURL = string.Empty;

    // 资源文件最新URL
    public string resBaseURL = "files";
    // 服务器下载链接(可能多个)
    public string downloadServer = "http://update.example/paomaquandi";

    // 正在下载的资源文件列表
    public List<ResInfo> files = new List<ResInfo>();

    // 错误讯息
    public string error;
}
