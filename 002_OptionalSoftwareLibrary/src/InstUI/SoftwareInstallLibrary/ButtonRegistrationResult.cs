/*
 * Holds what Register reports: whether the tool process had exited after the wait and its exit
 * code cast to ButtonRegistrationErrorCode, or false with FunctionError.
 */
namespace InstUI.SoftwareInstallLibrary
{
    public class ButtonRegistrationResult
    {
        /// <summary>
        /// エラー番号
        /// </summary>
        public ButtonRegistrationErrorCode ErrorCode { get; set; }

        /// <summary>
        /// 処理結果
        /// </summary>
        public bool ProccessResult { get; set; }

        public ButtonRegistrationResult(bool result, ButtonRegistrationErrorCode code)
        {
            this.ProccessResult = result;
            this.ErrorCode = code;
        }
    }
}
