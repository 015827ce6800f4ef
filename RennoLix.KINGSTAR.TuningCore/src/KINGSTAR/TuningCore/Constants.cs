/*
 * Compile-time defaults, limits, timing values and file settings shared across the tuning code.
 * Because they are const, each value is copied into any assembly that uses it when that assembly
 * compiles, so a changed value only takes effect after those assemblies are rebuilt.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public static class Constants
    {

        public const int DEFAULT_UNIT_PER_REVOLUTION = 131072;
        public const int DEFAULT_OFFLINE_AXIS_RESOLUTION = 131072;

        /// <summary>
        /// RESOLUTION_MIN and RESOLUTION_MAX are uint, so comparing either one with an int value
        /// widens both sides to long.
        /// </summary>
        public const uint RESOLUTION_MIN = 1;
        public const uint RESOLUTION_MAX = 5000000;

        public const int DEFAULT_FEEDBACKDELAY = 3;

        public const uint MAX_DEVICE_INDEX = 255;
        public const int MAX_DEVICE_ALIAS = 255;
        public const int CAM_TABLE_MAX_INDEX = 150;

        public const int DEFAULT_ACC_TO_VEL_RATIO = 10;
        public const int DEFAULT_DEC_TO_VEL_RATIO = 10;
        public const int DEFAULT_JERK_TO_VEL_RATIO = 1000;

        public const int SUGGESTED_MAX_REVOLUTION = 10;
        public const int LOG_TO_RUN_DELAY = 20;
        public const int LOG_TO_RUN_DELAY_FOR_STEP = 200;
        public const int MAX_LOG_TIME = 30000;
        public const int MAX_STOP_TIME = 1000;
        public const int REPEAT_INTERVAL = 500; // 循环的两次运动的间隔
        public const int CONST_SPEED_DWELL_TIME = 500; // 匀速区域的停顿时间
        public const int STEP_TIME = 1000;
        public const int WAIT_MOVE_DONE_LOOP_TIME = 50; // 等待axis运动完成loop次数
        public const double ESTIMATED_CURVE_TIME_RATIO = 1.2; // 估计本轮曲线绘制的等待系数
        public const int MAX_RECENT_FILE_CNT = 10;

        /// <summary>
        /// Contains the leading dot, matching what Path.GetExtension returns.
        /// </summary>
        public const string TUNING_FILE_EXTENSION = ".kst";
    }
}
