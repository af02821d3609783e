/*
 * Holds one emoticon's attributes and alt texts, read from and written back to XML.
 */
using System.Collections.Generic;

namespace OrganizeEmoticons
{
    public class Emoticon
    {
        public string DefaultKey { get; set; }
        public string Image { get; set; }
        public string Text { get; set; }
        public int Order { get; set; }
        public List<string> Alt { get; set; }
    }
}
