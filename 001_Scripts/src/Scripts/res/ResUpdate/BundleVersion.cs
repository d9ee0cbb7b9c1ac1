// 安装包内置的版本 (configs/version), 与服务器版本同样的字段
public class BundleVersion : ServerVersion
{
}
