namespace Console.Helpers;

public static class LottieHelper
{
    /// <summary>
    /// The header's rain animation: a blank placeholder of one second.
    /// </summary>
    public static string RainJson => "{\"v\":\"5.7.4\",\"fr\":30,\"ip\":0,\"op\":30,\"w\":64,\"h\":64,\"nm\":\"rain\",\"ddd\":0,\"assets\":[],\"layers\":[]}";
}
