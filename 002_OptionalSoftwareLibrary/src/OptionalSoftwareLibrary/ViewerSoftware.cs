/*
 * The scan viewer's OCR component chosen for the model: OmniOCR, PageManagerUL or NoOCRSoft.
 */
using UiInfoLib;

namespace OptionalSoftwareLibrary
{
    public class ViewerSoftware
    {
        /// <summary>The model config's Model/OCRSoft value; empty when the model names none.</summary>
        public static string GetOCRSoftName(UiSelectedParameter uiParam)
        {
            return LaunchCommon.GetConfigFileData(uiParam, "Model", "OCRSoft");
        }
    }
}
