using Opc.Ua;
using Opc.Ua.Client;
using System.Security;

namespace RennoLix.KINGSTAR.OpcUa.Management
{
    /// <summary>
    /// 使用特征许可证状态
    /// </summary>
    public enum RT_FEATURE_LICENSE_STATUS
    {
        /// <summary> 未找到许可证 </summary>
        RT_FEATURE_STATUS_NOT_FOUND = 0,
        /// <summary> 许可证格式错误 </summary>
        RT_FEATURE_STATUS_FORMAT_ERROR,
        /// <summary> 有效许可证 </summary>
        RT_FEATURE_STATUS_VALID,
        /// <summary> 许可证签名无效 </summary>
        RT_FEATURE_STATUS_INVALID,
        /// <summary> 评估许可证 </summary>
        RT_FEATURE_STATUS_EVAL,
        /// <summary> 评估许可证已过期 </summary>
        RT_FEATURE_STATUS_EVAL_EXPIRED,
        /// <summary> Eval许可证有效但主机ID无效 </summary>
        RT_FEATURE_STATUS_EVAL_INVALID_HOST_ID,
        /// <summary> 许可证有效但主机ID无效 </summary>
        RT_FEATURE_STATUS_INVALID_HOST_ID,
    }
}
