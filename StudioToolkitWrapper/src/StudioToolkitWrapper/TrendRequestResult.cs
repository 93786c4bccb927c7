namespace StudioToolkitWrapper
{
    /// <summary>
    /// Int-backed with explicit values; Ok is zero and every other value is a non-success status.
    /// </summary>
    public enum TrendRequestResult : int
    {
        Ok = 0,
        Executing = 1,  // Not yet done.
        NoData = 2,     // No Data
        NoRequest = 3,
        InvalidRequest = 4, // One of the parameters is invalid.
        InvalidNumberOfGroups = 5,
        InvalidTagResponse = 6,
        InvalidDataResponse = 7,
        ServerCallFailed = 8,
        InvalidNumberOfTags = 9,
        OkTagsNotFound = 10 // Done, but some of the tags were not found.
    };
}
