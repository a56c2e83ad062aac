/*
 * Markdig parses the whole text once, and the resulting block tree is walked in a single pass that
 * appends to one InlineCollection. AddBlocks recurses through container blocks and passes the list
 * depth down for indentation. Leaf blocks hand their parsed inlines to AddInlines, which recurses
 * through emphasis and link containers. CreateHyperlink supplies the clickable parts. Nothing is
 * kept between calls except the source text.
 */
using System;
using System.Diagnostics;
using System.Windows.Documents;
using System.Windows.Media;
using Markdig.Syntax;
using Markdig.Syntax.Inlines;

namespace OfficeToolPlus.Libraries.Markdown
{
    /// <summary>
    /// Turns Markdown text into one WPF paragraph; its blocks and list items are separated by line breaks.
    /// </summary>
    public class MarkdownReader
    {
        /// <summary>
        /// Stored as given; a null is only replaced by empty text when GetParagraph parses it.
        /// </summary>
        private readonly string _text;

        public MarkdownReader(string text)
        {
            _text = text;
        }

        public Paragraph GetParagraph()
        {
            var paragraph = new Paragraph();
            // A null or empty text parses to an empty document and gives an empty paragraph. Depth
            // 0 means top-level list markers get no indent.
            AddBlocks(paragraph.Inlines, Markdig.Markdown.Parse(_text ?? string.Empty), 0);
            // Every block ends with a LineBreak, so the last one would leave an empty line at the
            // bottom; only that single final break is dropped.
            if (paragraph.Inlines.LastInline is LineBreak last)
            {
                paragraph.Inlines.Remove(last);
            }
            return paragraph;
        }

        private static void AddBlocks(InlineCollection target, ContainerBlock container, int depth)
        {
            foreach (var block in container)
            {
                switch (block)
                {
                    case ListBlock list:
                        // OrderedStart holds the number written before the first item, so a list
                        // starting "3." counts 3, 4, 5. Bullet lists and unparsable starts fall
                        // back to 1, which bullets never use.
                        int number = int.TryParse(list.OrderedStart, out int start) ? start : 1;
                        foreach (var item in list)
                        {
                            // Four spaces per nesting level, so an item two lists deep gets eight
                            // spaces. The marker Run has no break, so the item's first block
                            // follows on the same line.
                            target.Add(new Run(new string(' ', depth * 4) + (list.IsOrdered ? number++ + ". " : "• ")));
                            // Each list item is a container block; recursing one level deeper
                            // indents any list nested inside it.
                            AddBlocks(target, (ContainerBlock)item, depth + 1);
                        }
                        break;
                    // ListBlock is matched first because it is also a ContainerBlock. Other
                    // containers, such as quotes, add no formatting, and their children keep the
                    // same depth.
                    case ContainerBlock inner:
                        AddBlocks(target, inner, depth);
                        break;
                    case HeadingBlock heading:
                        // The size drops two points per level: level 1 gives 22, level 3 gives 18,
                        // and level 6 gives 12.
                        var bold = new Bold { FontSize = 24 - heading.Level * 2 };
                        AddInlines(bold.Inlines, heading.Inline);
                        target.Add(bold);
                        target.Add(new LineBreak());
                        break;
                    // Paragraph-like leaves carry parsed inline content. Leaves without it, such
                    // as code blocks, fall to the next case.
                    case LeafBlock leaf when leaf.Inline != null:
                        AddInlines(target, leaf.Inline);
                        target.Add(new LineBreak());
                        break;
                    case LeafBlock leaf:
                        // Raw source lines are written as one monospaced Run each. TrimEnd removes
                        // the carriage return that CRLF text leaves after splitting on line feeds.
                        foreach (string line in leaf.Lines.ToString().Split('\n'))
                        {
                            target.Add(new Run(line.TrimEnd('\r')) { FontFamily = new FontFamily("Consolas") });
                            target.Add(new LineBreak());
                        }
                        break;
                }
            }
        }

        private static void AddInlines(InlineCollection target, ContainerInline container)
        {
            foreach (var inline in container)
            {
                switch (inline)
                {
                    case LiteralInline literal:
                        // Content is a slice of the source text, and ToString copies only that
                        // slice.
                        target.Add(new Run(literal.Content.ToString()));
                        break;
                    case HtmlEntityInline entity:
                        target.Add(new Run(entity.Transcoded.ToString()));
                        break;
                    case CodeInline code:
                        // Code spans keep their text exactly as written.
                        target.Add(new Run(code.Content) { FontFamily = new FontFamily("Consolas"), Background = Brushes.LightGray });
                        break;
                    case LineBreakInline:
                        target.Add(new LineBreak());
                        break;
                    case EmphasisInline emphasis:
                        // A delimiter count of 2 or more, as in **x**, gives Bold; a single * or _
                        // gives Italic. The inner inlines are added recursively, so formatting
                        // nested inside is kept.
                        Span span = emphasis.DelimiterCount >= 2 ? new Bold() : new Italic();
                        AddInlines(span.Inlines, emphasis);
                        target.Add(span);
                        break;
                    // The link's own inlines become the hyperlink's children, so emphasis or code
                    // inside the link text survives.
                    case LinkInline link when !link.IsImage:
                        var hyperlink = CreateHyperlink(link.Url);
                        AddInlines(hyperlink.Inlines, link);
                        target.Add(hyperlink);
                        break;
                    case AutolinkInline autolink:
                        // The URL serves as both the target and the visible text.
                        target.Add(CreateHyperlink(autolink.Url, autolink.Url));
                        break;
                    // Catches any other container, including an image link that failed the guard
                    // above, so only its alt text appears, as plain text.
                    case ContainerInline inner:
                        AddInlines(target, inner);
                        break;
                }
            }
        }

        private static Hyperlink CreateHyperlink(string url, string text = null)
        {
            // Without text, the caller fills the Hyperlink's inlines itself.
            var hyperlink = text == null ? new Hyperlink() : new Hyperlink(new Run(text));
            // Only absolute URIs become clickable. A relative link such as "docs/a.md" still shows
            // its text but navigates nowhere.
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                hyperlink.NavigateUri = uri;
                // A Hyperlink outside a navigation host does not open its target by itself, so the
                // handler opens it and marks the event handled.
                hyperlink.RequestNavigate += (sender, e) =>
                {
                    // UseShellExecute lets the system open the URL with its default handler rather
                    // than start it as a program.
                    Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
                    e.Handled = true;
                };
            }
            return hyperlink;
        }
    }
}
