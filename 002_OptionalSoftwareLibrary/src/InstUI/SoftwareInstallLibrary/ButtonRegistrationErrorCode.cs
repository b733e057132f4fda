namespace InstUI.SoftwareInstallLibrary
{
    /// <summary>
    /// Exit codes of the button registration tool, as ButtonRegistrationManager casts them.
    /// </summary>
    public enum ButtonRegistrationErrorCode
    {
        Success = 0,
        NotSupportButtonRegistration = 1,
        FunctionError = 2,
    }
}
