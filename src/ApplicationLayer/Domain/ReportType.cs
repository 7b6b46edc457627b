namespace Sage.PL.JPK.ApplicationLayer.Domain
{
    public enum ReportType
    {
        JPK_VAT,
        JPK_FA,
        JPK_MAG,
        JPK_WB,
        JPK_KR,
        JPK_KR_PD,
        JPK_KPiR,
        JPK_V7M,
        JPK_V7K,
        JPK_V7D,
        JPK_RMK,
        JPK_RZiS,
        VAT_10,
        VAT_14
    }

    /// <summary>Which date of a document places it in the report's period.</summary>
    public enum DateType
    {
        DocumentDate,
        OperationDate
    }

    public enum ReportTypeToShow
    {
        Parameters
    }
}
