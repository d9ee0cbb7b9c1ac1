/*
 * Describes one resource file by its path, size in bytes and MD5 hash, as listed in version data.
 */
using System;

// 资源信息
[Serializable]
public class ResInfo
{
    // 文件路径(不可读写)
    public string path;
    // 文件大小(字节)
    public int size;
    // 文件MD5散列(32位十六进制字母)
    public string hash;

    public ResInfo() {}
    public ResInfo(string path, int size, string hash)
    {
        this.path = path;
        this.size = size;
        this.hash = hash;
    }
}
