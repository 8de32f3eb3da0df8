/*
 * Maps Chinese colour words, with or without the trailing 色, to English colour names. Any other
 * string is returned unchanged.
 */
namespace SolriVex.QingExt;

public class ExtUtil {
    
    /// <summary>
    /// For example, "绿色" and "绿" both give "Green", while "Purple" comes back as is.
    /// </summary>
    public static string ConvColor(string cs) {
        string res = cs;
        switch (cs) {
        case "白" or "白色":
            res = "White";
            break;
        case "黑" or "黑色":
            res = "Black";
            break;
        case "红" or "红色":
            res = "Red";
            break;
        case "绿" or "绿色":
            res = "Green";
            break;
        case "蓝" or "蓝色":
            res = "Blue";
            break;
        case "黄" or "黄色":
            res = "Yellow";
            break;
        }
        return res;
    }
}
