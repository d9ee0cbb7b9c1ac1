// 只被 using 引用的命名空间
namespace Gfunc { }
namespace Protocol { }
namespace Message { }
namespace Launcher { }
