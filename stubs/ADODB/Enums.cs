// Stand-in for the ADODB COM interop: the ADO enumerations the project uses, with ADO's values.
namespace ADODB
{
    public enum DataTypeEnum
    {
        adEmpty = 0, adSmallInt = 2, adInteger = 3, adSingle = 4, adDouble = 5, adCurrency = 6, adDate = 7, adBSTR = 8,
        adBoolean = 11, adVariant = 12, adDecimal = 14, adTinyInt = 16, adUnsignedTinyInt = 17, adBigInt = 20, adGUID = 72,
        adBinary = 128, adChar = 129, adWChar = 130, adNumeric = 131, adDBDate = 133, adDBTime = 134, adDBTimeStamp = 135,
        adVarChar = 200, adLongVarChar = 201, adVarWChar = 202, adLongVarWChar = 203, adVarBinary = 204, adLongVarBinary = 205
    }

    public enum ParameterDirectionEnum
    {
        adParamUnknown = 0, adParamInput = 1, adParamOutput = 2, adParamInputOutput = 3, adParamReturnValue = 4
    }

    public enum ObjectStateEnum
    {
        adStateClosed = 0, adStateOpen = 1, adStateConnecting = 2, adStateExecuting = 4, adStateFetching = 8
    }

    public enum CommandTypeEnum
    {
        adCmdUnspecified = -1, adCmdText = 1, adCmdTable = 2, adCmdStoredProc = 4, adCmdUnknown = 8
    }

    public enum CursorLocationEnum
    {
        adUseNone = 1, adUseServer = 2, adUseClient = 3
    }

    public enum PersistFormatEnum
    {
        adPersistADTG = 0, adPersistXML = 1
    }

    public enum ConnectOptionEnum
    {
        adConnectUnspecified = -1, adAsyncConnect = 16
    }
}
