/// <summary>The build's settings.</summary>
public static class Config
{
    public enum Platform { IOs, Google, Amazon, Vodafone }

    /// <summary>The store the build is for: Google unless set.</summary>
    public static Platform platform = Platform.Google;
}
