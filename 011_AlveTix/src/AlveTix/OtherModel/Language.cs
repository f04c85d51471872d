/*
 * UI language choice: Simplified Chinese, Traditional Chinese or English, valued 0 to 2.
 */
namespace AlveTix.OtherModel
{
    public enum Language
    {
        SimplifiedChinese,
        TraditionalChinese,
        English
    }
}
