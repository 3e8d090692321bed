using System;

namespace Phi.Core.Development
{
    /// <summary>
    /// Credits code snippets to their originals
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class CodeSourceAttribute : Attribute
    {
        public readonly string Url;
        public readonly string Source; //StackOverflow id, GitHub URL etc...

        public readonly string Licence;
        
        /// <summary>
        /// AllowMultiple lets one target carry several credits. url is optional and stays null when
        /// omitted.
        /// </summary>
        public CodeSourceAttribute(string source, string licence, string url = null)
        {
            this.Url = url;
            this.Source = source;
            this.Licence = licence;
        }
    }
}
