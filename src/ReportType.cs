/// <summary>
/// What a ReportView reports: a post, or a user (blocking).
/// </summary>
public enum ReportType
{
    post,
    user
}
