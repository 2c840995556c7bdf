/*
 * Members without an explicit value continue from the previous one, so Default is 1601 and
 * SettingsNotSupported is 1604; no member has the value 0.
 */
namespace CalriNia.VeldeLin.Definitions.GeneralImportService
{
    public enum ErrorCode
    {
        FileNotFound = 100,
        SettingsNotFound = 200,
        NoSuitableImporter = 300,
        ImportFailedWithEmptyResult = 400,
        ImportFailed = 800,
        ImportCanceled = 1600,
        Default,
        FileNull,
        FileTypeNotSupported,
        SettingsNotSupported,
    }
}
