using System;
using System.Runtime.InteropServices;

namespace MeshProcess
{    
    /// <summary>
    /// Field order and types define the layout seen when passed by value; do not reorder.
    /// </summary>
    internal struct DrawerViewStatus
    {
        public IntPtr WinHandle;
        public int OperationType;
        public int OperationType2;

        /// <summary>
        /// 显示区域左下角X坐标
        /// </summary>
        public double CoordinateXMin;

        /// <summary>
        /// 显示Y区域左下角Y坐标
        /// </summary>
        public double CoordinateYMax;

        /// <summary>
        /// X方向显示比例
        /// </summary>
        public double ScaleX;

        /// <summary>
        /// Y方向显示比例
        /// </summary>
        public double ScaleY;

        /// <summary>
        /// 鼠标X坐标
        /// </summary>
        public double MouseX;

        /// <summary>
        /// 鼠标Y坐标
        /// </summary>
        public double MouseY;

    }

    /// <summary>
    /// 插值计算方式
    /// </summary>
    public enum GridComputeType
    { 
        /// <summary>
        /// 方式一：
        /// 将所有数据都归档，然后归档算法一次性生成网格
        /// 将会占用较大内存。
        /// 后期修改有一定限制
        /// </summary>
        方式一,

        /// <summary>
        /// 方式二
        /// 在数据不断流入情况下进行归档计算，几乎不占用
        /// 内存，但是不允许修改插值参数
        /// 插值算法中 反距离权重法不能使用，其他都可以用
        /// </summary>
        方式二,

    }


    /// <summary>
    /// 进程操作功能命令号
    /// </summary>
    [Flags]
    public enum OperaCommandType
    { 
		/// <summary>
		/// 未知的类型
		/// </summary>
		Unknown=1,
		/// <summary>
		/// Values are distinct powers of two so commands can be OR-combined under [Flags]; a new
		/// command needs the next free bit, here 1024.
		/// </summary>
		GridDataUp = 2,
        GridDataDown = 4,
        GridDataScribble = 8,
        GridDataSmooth = 16,
		OptimizeMesh = 32,
        GridCloneStamp=64,
        GridCloneStampCircle=128,
        GridDragShape=256,
        PickTrendLocation=512,
    }


    /// <summary>
    /// 相控
    /// </summary>
    public enum OperaCommandType_F
    {
        /// <summary>
        /// Starts at 64 so the following members count up from 65 (GridGetFaciesZ = 65); inserting
        /// or reordering members renumbers every code after it.
        /// </summary>
        Unknown=64,

        /// <summary>
        /// 取Z坐标
        /// </summary>
        GridGetFaciesZ,


        /// <summary>
        /// 设置圆形Z值
        /// </summary>
        GridBrushSetCircleZ,

        /// <summary>
        /// 羽化刷子
        /// </summary>
        GridFeatherBrushCircle,

        /// <summary>
        /// 平滑刷子
        /// </summary>
        GridBrushSmoothCircle,

        /// <summary>
        /// 消除刷子
        /// </summary>
        GridBrushEraseCircle,

        /// <summary>
        /// 相控魔棒
        /// </summary>
        GridFaciesMagicWand,
    }

    /// <summary>
    /// 用于交互计算，与进程中数据结构保持一致
    /// </summary>
    public struct PointDataInterop
    {
        public double X;
        public double Y;
        public double Z;
        public double TZ;

        /// <summary>
        /// ByValTStr embeds a fixed 256-character buffer inline when marshalled; a longer Name is
        /// truncated, and the field size must match the other process's record or every later field
        /// shifts.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string Name;
    }

    /// <summary>
    /// 结构与对应的进程中结构保持一致
    /// </summary>
    public struct LineVolumnData
    {
        /// <summary>
        /// Name comes first here, unlike PointDataInterop, so the field order must follow the other
        /// process's record exactly.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string Name;
        public double Area;
        public double Volumn;
        public double AreaVolumn;

    }
}
