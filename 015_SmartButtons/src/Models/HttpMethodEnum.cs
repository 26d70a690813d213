/*
 * HTTP method choices, Get and Post, with Unknown as the default 0.
 */
namespace SmartButtons.Models
{
    public enum HttpMethodEnum
    {
        Unknown,
        Get,
        Post
    }
}
