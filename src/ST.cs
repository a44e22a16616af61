/// <summary>
/// Keys of the terms-of-use texts in the local string table (Table/UIContentLocal).
/// </summary>
public static class ST
{
    public const int TermsOfUseTitle = 400;
    public const int TermsOfUseDesc = 401;
    public const int TermsOfUseOpenPage = 402;
    public const int TermsOfUseDefaultURL = 403;
    public const int Agree = 404;
    public const int Disagree = 405;
}
