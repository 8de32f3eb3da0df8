/*
 * A global, settable script text that stays empty until something assigns it.
 */
namespace Qing.Script
{
    /// <summary>库上下文启动时运行的脚本</summary>
    public class InitScript
    {
        public static string Script { get; set; } = "";
    }
}
