/*
 * Reorders an emoticon definition XML file in place. It copies the file to a backup, asks which
 * set goes first, and streams the file into Emoticon objects. It then buckets them by prefixes of
 * Text and Image, sorts each bucket by Text, joins the buckets in the chosen order with unmatched
 * entries last, renumbers Order from 1 and rewrites the file. The reader is closed before the
 * writer reopens the same path. Only the four known attributes and the text nodes inside each
 * emoticon are written back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace OrganizeEmoticons
{
    public class Program
    {
        public static void Main(string[] args)
        {
            // The path is relative, so the file is looked up in the process working directory.
            string filePath = "emoticonDefs.xml";
            if (File.Exists(filePath))
            {
                // For emoticonDefs.xml this gives emoticonDefs_backup.xml in the same directory;
                // passing true overwrites any earlier backup, so the backup holds the state from
                // before the latest run.
                string backupPath = Path.GetFileNameWithoutExtension(filePath) + "_backup.xml";
                File.Copy(filePath, backupPath, true);

                Console.WriteLine("\nWhich set do you want to show up first in Jabber's emote selection box?");
                Console.WriteLine("1 ..... Memes & Gifs");
                Console.WriteLine("2 ..... Default Emojis");
                Console.WriteLine("3 ..... Jordan");
                Console.WriteLine("4 ..... Priya");
                // Only the first character matters later: "12" is read as option 1, and empty
                // input falls through to the default branch.
                string setSelection = Console.ReadLine();

                XmlTextReader xmlRead = new XmlTextReader(filePath);
                // With no resolver, external DTDs or entities referenced by the file are not
                // fetched.
                xmlRead.XmlResolver = null;
                List<Emoticon> emoticons = new List<Emoticon>();
                // This placeholder gives text met before the first emoticon element a list to land
                // in.
                Emoticon em = new Emoticon();
                em.Alt = new List<string>();

                while(xmlRead.Read())
                {
                    switch (xmlRead.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (xmlRead.Name.Equals("emoticon"))
                            {
                                // Each emoticon element gets a fresh object, and the text nodes
                                // that follow attach to it until the next emoticon starts.
                                em = new Emoticon();
                                em.Alt = new List<string>();
                                // Attributes other than the four named ones are skipped and are
                                // not written back.
                                while(xmlRead.MoveToNextAttribute())
                                {
                                    switch(xmlRead.Name)
                                    {
                                        case "defaultKey":
                                            em.DefaultKey = xmlRead.Value;
                                            break;
                                        case "image":
                                            em.Image = xmlRead.Value;
                                            break;
                                        case "text":
                                            em.Text = xmlRead.Value;
                                            break;
                                        case "order":
                                            // A non-numeric value throws FormatException; a parsed
                                            // number is replaced when the list is renumbered.
                                            em.Order = Convert.ToInt32(xmlRead.Value);
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                // A self-closing emoticon has no end tag, so it is kept here.
                                xmlRead.MoveToElement();
                                if (xmlRead.IsEmptyElement)
                                {
                                    emoticons.Add(em);
                                }
                            }
                            break;

                        case XmlNodeType.Text:
                            // Whitespace between tags arrives as Whitespace nodes rather than
                            // Text, so only real content, such as the text of each alt child, is
                            // collected.
                            if(xmlRead.Value != null)
                            {
                                em.Alt.Add(xmlRead.Value);
                            }
                            break;

                        case XmlNodeType.EndElement:
                            if (xmlRead.Name.Equals("emoticon"))
                            {
                                // An emoticon element with children is kept once its end tag is reached.
                                emoticons.Add(em);
                            }
                            break;

                        default:
                            break;
                    }
                }
                // Closing releases the file handle, so the same path can be rewritten below.
                xmlRead.Close();

                // sort the emoticons
                List<Emoticon> jordanFaces = new List<Emoticon>();
                List<Emoticon> priyaFaces = new List<Emoticon>();
                List<Emoticon> defaults = new List<Emoticon>();
                List<Emoticon> memes = new List<Emoticon>();
                List<Emoticon> gifs = new List<Emoticon>();
                List<Emoticon> timecards = new List<Emoticon>();
                List<Emoticon> others = new List<Emoticon>();
                List<Emoticon> memesGifs = new List<Emoticon>();
                List<Emoticon> sortedSet = new List<Emoticon>();
                foreach(Emoticon e in emoticons)
                {
                    // Text prefixes are tested before Image prefixes, so an entry matching the
                    // first Text prefix whose Image starts with meme lands in the first person
                    // set. The else-if chain puts each emoticon into exactly one list.
                    if(e.Text.StartsWith("Jordan"))
                    {
                        jordanFaces.Add(e);
                    }
                    else if(e.Text.StartsWith("Priya"))
                    {
                        priyaFaces.Add(e);
                    }
                    else if(e.Image.StartsWith("meme"))
                    {
                        memes.Add(e);
                    }
                    else if(e.Image.StartsWith("gif"))
                    {
                        gifs.Add(e);
                    }
                    else if(e.Image.StartsWith("timecard"))
                    {
                        timecards.Add(e);
                    }
                    else if(e.Image.StartsWith("default"))
                    {
                        defaults.Add(e);
                    }
                    else
                    {
                        others.Add(e);
                    }
                }

                // organize each set by text
                jordanFaces = jordanFaces.OrderBy(e => e.Text).ToList();
                priyaFaces = priyaFaces.OrderBy(e => e.Text).ToList();
                defaults = defaults.OrderBy(e => e.Text).ToList();
                memes = memes.OrderBy(e => e.Text).ToList();
                gifs = gifs.OrderBy(e => e.Text).ToList();
                timecards = timecards.OrderBy(e => e.Text).ToList();
                others = others.OrderBy(e => e.Text).ToList();

                // combine memes, gifs, and timecards into one list
                memesGifs.AddRange(memes);
                memesGifs.AddRange(gifs);
                memesGifs.AddRange(timecards);

                // combine lists based on user's selection
                if(setSelection.StartsWith("1"))
                {
                    sortedSet.AddRange(memesGifs);
                    sortedSet.AddRange(defaults);
                    sortedSet.AddRange(jordanFaces);
                    sortedSet.AddRange(priyaFaces);
                }
                else if(setSelection.StartsWith("2"))
                {
                    sortedSet.AddRange(defaults);
                    sortedSet.AddRange(memesGifs);
                    sortedSet.AddRange(jordanFaces);
                    sortedSet.AddRange(priyaFaces);
                }
                else if(setSelection.StartsWith("3"))
                {
                    sortedSet.AddRange(jordanFaces);
                    sortedSet.AddRange(memesGifs);
                    sortedSet.AddRange(defaults);
                    sortedSet.AddRange(priyaFaces);
                }
                else if (setSelection.StartsWith("4"))
                {
                    sortedSet.AddRange(priyaFaces);
                    sortedSet.AddRange(memesGifs);
                    sortedSet.AddRange(defaults);
                    sortedSet.AddRange(jordanFaces);
                }
                else
                {
                    // Any other input, including empty input, uses the same order as option 1.
                    Console.WriteLine("Sorry, not a valid code at this time. Sorting by option 1 instead...");
                    sortedSet.AddRange(memesGifs);
                    sortedSet.AddRange(defaults);
                    sortedSet.AddRange(jordanFaces);
                    sortedSet.AddRange(priyaFaces);
                }
                // Unmatched entries go last, whatever the selection.
                sortedSet.AddRange(others);

                // renumber the order
                for(int i=1; i <= sortedSet.Count; i++)
                {
                    // Positions become 1-based orders: three entries get 1, 2 and 3 in list order,
                    // overwriting whatever order the file had.
                    sortedSet.ElementAt(i - 1).Order = i;
                }

                // Create truncates the source file and writes the new content over it; the backup
                // made earlier is the only copy of the old content.
                using(XmlWriter xmlWrite = XmlWriter.Create(filePath))
                {
                    xmlWrite.WriteStartDocument();
                    // Whitespace is written by hand to put one emoticon per line with tab-indented
                    // alt children, since the writer is created without indentation settings.
                    xmlWrite.WriteWhitespace("\n");
                    xmlWrite.WriteStartElement("emoticons");
                    xmlWrite.WriteWhitespace("\n");
                    foreach (Emoticon s in sortedSet)
                    {
                        xmlWrite.WriteWhitespace("\t");
                        xmlWrite.WriteStartElement("emoticon");
                        // Attributes are written in this fixed order, whatever their order in the
                        // source.
                        xmlWrite.WriteAttributeString("defaultKey", s.DefaultKey);
                        xmlWrite.WriteAttributeString("image", s.Image);
                        xmlWrite.WriteAttributeString("text", s.Text);
                        xmlWrite.WriteAttributeString("order", s.Order.ToString());
                        xmlWrite.WriteWhitespace("\n");
                        // Each collected text is written as an alt child element, so the element
                        // that held the text in the source is not kept.
                        foreach(string altStr in s.Alt)
                        {
                            xmlWrite.WriteWhitespace("\t\t");
                            xmlWrite.WriteElementString("alt", altStr);
                            xmlWrite.WriteWhitespace("\n");
                        }
                        xmlWrite.WriteWhitespace("\t");
                        xmlWrite.WriteEndElement();
                        xmlWrite.WriteWhitespace("\n");
                    }
                    xmlWrite.WriteEndElement();
                    xmlWrite.WriteWhitespace("\n");
                    xmlWrite.WriteEndDocument();
                    xmlWrite.Close();
                }
                Console.WriteLine("\nSorting complete! ^_^");
            }
            else
            {
                Console.WriteLine("File does not exist, or does not exist at the correct path.");
            }
            Console.WriteLine("\nPress any key to exit.");
            // Waiting for a key on both paths keeps the console window open so the messages can be
            // read.
            Console.ReadKey();
        }
    }
}
