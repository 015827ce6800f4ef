/*
 * Renders XML text as colored inlines in a FlowDocument while keeping each block of UI work short.
 * BuildRunData first splits the text into typed runs. A DispatcherTimer then converts runs into
 * Inlines in slices of about 150 ms per tick, turning http and https addresses inside a run into
 * underlined links. Meanwhile a BackgroundWorker only polls the shared WorkerData until every run
 * is converted, then stops the timer and hands the data to RunWorkerCompleted. That handler puts
 * all inlines into one new paragraph and makes the container visible. The tick reaches WorkerData
 * through Timer.Tag and the worker through its argument.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace ESIBase
{
    /// <summary>
    /// Class that help to convert a text to color by different Type
    /// </summary>
    public static class XMLFlowDocument
    {
        /// <summary>
        /// Token kinds produced by BuildRunData; CreateInline maps each one to a color and style.
        /// </summary>
        private enum DataType
        {
            Element,
            ElementValue,
            Attribute,
            AttributeAssign,
            AttributeValue,
            Comment,
            CDData,
            Bracket
        }

        /// <summary>
        /// One token of the source text with its kind; RunText keeps the exact characters,
        /// including surrounding whitespace.
        /// </summary>
        private class RunData
        {
            public string RunText;
            public DataType Type;
        }

        /// <summary>
        /// State shared by the timer tick, the polling worker and the completion handler for one
        /// formatting request.
        /// </summary>
        private class WorkerData
        {
            public List<Inline> Inlines;
            public FlowDocument Element;
            public UIElement ElementContainer;
            public List<RunData> Runs;
            /// <summary>
            /// Index of the next run to convert; only the tick advances it, and the worker reads it
            /// to know when to stop.
            /// </summary>
            public int CurrentIndex;
            /// <summary>
            /// Time budget for one tick; a run already started is always finished, so a tick can
            /// run over it.
            /// </summary>
            public TimeSpan MaxRunTime;
            public TimeSpan RunTime;
            public string Text;
            public DispatcherTimer Timer;
        }

        private static readonly TimeSpan NoElapsedTime = new TimeSpan(0);
        /// <summary>
        /// The timer fires every 200 ms, while each tick stops taking new runs after 150 ms,
        /// leaving the dispatcher time between slices.
        /// </summary>
        private static readonly TimeSpan IterationMaxRunTime = new TimeSpan(days: 0, hours: 0, minutes: 0, seconds: 0, milliseconds: 200);
        private static readonly TimeSpan IterationMaxRunTimeInternal = new TimeSpan(days: 0, hours: 0, minutes: 0, seconds: 0, milliseconds: 150);
        /// <summary>
        /// Milliseconds the worker sleeps between checks of CurrentIndex.
        /// </summary>
        private const int IterationSleep = 100;

        /// <summary>
        /// Format the text to parts for coloring. It will create a runs with Run Type.
        /// </summary>
        /// <param name="text">Text to convert.</param>
        /// <returns>Run info list.</returns>
        private static List<RunData> BuildRunData(string text)
        {
            var runData = new List<RunData>();
            var strVal = new System.Text.StringBuilder();

            var i = 0;
            // Each pass emits either the text up to the next '<' as an element value, or one
            // markup construct starting at '<'. For <a x="1">t</a> the runs are '<', 'a', ' x',
            // '=', '"1"', '>', 't', '</', 'a', '>'.
            while (i < text.Length)
            {
                strVal.Length = 0;
                // Get element value.
                int startIndex = i;
                while (i < text.Length && text[i] != '<')
                {
                    strVal.Append(text[i++]);
                }

                // Process element value or element.
                if (startIndex != i)
                {
                    runData.Add(new RunData { RunText = strVal.ToString(), Type = DataType.ElementValue });
                }
                else
                {
                    // Detect comment.
                    bool isComment = (startIndex + 2 < text.Length) && (text[startIndex + 1] == '!') && (text[startIndex + 2] == '-');

                    // Detect CDData
                    bool isCDData = (startIndex + 2 < text.Length) && (text[startIndex + 1] == '!') && (text[startIndex + 2] == '[');

                    // A closing tag gets '</' as one bracket run and an opening tag gets '<'. A
                    // comment gets no bracket, so its run begins with '<' itself. CDATA gets '<'
                    // and keeps the '![' in its own run.
                    if (text[i + 1] == '/')
                    {
                        runData.Add(new RunData { RunText = "</", Type = DataType.Bracket });
                        startIndex += 2;
                        i = startIndex;
                    }
                    else
                    {
                        if (!isComment)
                        {
                            runData.Add(new RunData { RunText = "<", Type = DataType.Bracket });
                            i = startIndex = startIndex + 1;
                        }
                    }

                    // CDATA ends at the first ']>' pair and other markup ends at '>'. A comment
                    // ends only at '-->', so a '>' inside a comment stays part of it.
                    if (isCDData)
                    {
                        while (i < text.Length && !(text[i] == '>' && text[i - 1] == ']'))
                        {
                            strVal.Append(text[i++]);
                        }
                    }
                    else
                    {
                        while ((i < text.Length) && ((!isComment && (text[i] != '>')) || (isComment && ((i < 2) || ((text[i] != '>') || (text[i - 1] != '-') || (text[i - 2] != '-'))))))
                        {
                            strVal.Append(text[i++]);
                        }
                    }

                    if (startIndex != i)
                    {
                        // The closing '>' is appended when present; text that ends without one
                        // yields a run without it.
                        if (i < text.Length)
                        {
                            strVal.Append(text[i++]);
                        }

                        if (isComment)
                        {
                            runData.Add(new RunData { RunText = strVal.ToString(), Type = DataType.Comment });
                        }
                        else if (isCDData)
                        {
                            // The trailing '>' is dropped from the CDATA run and emitted as its
                            // own bracket.
                            strVal.Length--;
                            runData.Add(new RunData { RunText = strVal.ToString(), Type = DataType.CDData });
                            runData.Add(new RunData { RunText = ">", Type = DataType.Bracket });
                        }
                        else
                        {
                            // The element run is everything up to the end of the first stretch
                            // accepted by IsAlNum, so leading characters such as '?' in '<?xml'
                            // stay in it.
                            var startName = 0;
                            var startSpace = 0;
                            var endSpace = 0;
                            while (!strVal[startName].IsAlNum())
                            {
                                startName++;
                            }

                            startSpace = startName;
                            endSpace = startSpace;
                            while (strVal[endSpace].IsAlNum())
                            {
                                endSpace++;
                            }

                            var element = strVal.ToString().Substring(0, endSpace);
                            runData.Add(new RunData { RunText = element, Type = DataType.Element });
                            strVal.Remove(0, endSpace);

                            // Each pass takes one attribute: the text before the first '='
                            // (including its leading space), then '=', then the value through its
                            // closing quote. All three are then removed from strVal.
                            while (strVal.ToString().Contains("="))
                            {
                                var line = strVal.ToString();
                                var startIndexAttr = 0;
                                var endIndexAttr = 0;
                                while (line[endIndexAttr] != '=')
                                {
                                    endIndexAttr++;
                                }

                                var attribute = line.Substring(startIndexAttr, endIndexAttr - startIndexAttr);
                                runData.Add(new RunData { RunText = attribute, Type = DataType.Attribute });
                                var equal = line.Substring(endIndexAttr, 1);
                                runData.Add(new RunData { RunText = equal, Type = DataType.AttributeAssign });

                                // The first quote of either kind opens the value and only the same
                                // kind closes it, so 'a"b' stays one value; any space between '='
                                // and the opening quote joins the value run.
                                var count = 0; //look for two matching quotes
                                var quote = '\0';
                                var startIndexValue = endIndexAttr + 1;
                                var endIndexValue = endIndexAttr + 1;
                                while (count < 2)
                                {
                                    var c = line[endIndexValue++];
                                    if (quote == '\0' ? (c == '"' || c == '\'') : c == quote)
                                    {
                                        quote = c;
                                        count++;
                                    }
                                }

                                var attValue = line.Substring(startIndexValue, endIndexValue - startIndexValue);
                                runData.Add(new RunData { RunText = attValue, Type = DataType.AttributeValue });

                                strVal.Remove(0, endIndexValue);
                            }

                            // What is left after the attributes, such as '>', '/>' or '?>',
                            // becomes one bracket run; for <?xml version="1.0"?> that is '?>'.
                            if (strVal.Length > 0)
                            {
                                runData.Add(new RunData { RunText = strVal.ToString(), Type = DataType.Bracket });
                            }
                        }
                    }
                }
            }

            return runData;
        }

        /// <summary>
        /// Format the text to XML with Colored Text and Underlined links then add it to the FlowDocument given.
        /// </summary>
        /// <param name="flowDoc">FlowDocument to be used.</param>
        /// <param name="text">Text to convert.</param>
        /// <param name="container">Container.</param>
        public static void XMlFormatTextAsync(FlowDocument flowDoc, string text, UIElement container)
        {
            container.SafeExcuteActionASync(() =>
            {
                using (var worker = new BackgroundWorker())
                {
                    var data = new WorkerData
                    {
                        Inlines = new List<Inline>(),
                        Element = flowDoc,
                        ElementContainer = container,
                        Runs = null,
                        Text = text,
                        CurrentIndex = 0,
                        Timer = new DispatcherTimer(),
                        MaxRunTime = IterationMaxRunTimeInternal
                    };

                    // The whole text is tokenized before the timer starts, so the tick only ever
                    // reads a complete run list.
                    data.Runs = BuildRunData(data.Text);

                    // The tick finds its state through Tag; the timer uses the dispatcher of the
                    // thread that created it, so runs become inlines on that thread.
                    data.Timer.Tick += RunProcessor_Tick;
                    data.Timer.Interval = IterationMaxRunTime;
                    data.Timer.Tag = data;
                    data.Timer.Start();

                    // The worker does no conversion and only waits for the ticks to finish;
                    // RunWorkerCompleted is raised through the synchronization context that is
                    // current when RunWorkerAsync is called.
                    worker.DoWork += XMLRunWorker;
                    worker.RunWorkerCompleted += RunWorkerCompleted;

                    worker.RunWorkerAsync(data);
                }
            });
        }

        private static void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var data = e.Result as WorkerData;
            if (data != null)
            {
                // All previous blocks are replaced by a single paragraph holding every inline,
                // between BeginInit and EndInit, and the container is shown only once the content
                // is in place.
                data.Element.BeginInit();
                data.Element.Blocks.Clear();
                var paragraph = new Paragraph();
                paragraph.Inlines.AddRange(data.Inlines);
                data.Element.Blocks.Add(paragraph);
                data.ElementContainer.Visibility = Visibility.Visible;

                data.Element.EndInit();

                // Clearing the lists after AddRange leaves the paragraph's own inline collection
                // intact; it only drops the references held by WorkerData.
                data.Inlines.Clear();
                data.Runs.Clear();

                GC.Collect();
                GC.WaitForPendingFinalizers();

                data.ElementContainer.InvalidateVisual();
            }
        }
        
        private static bool ContainsURL(string text, out string preLinkText, out string postLinkText, out string linkUrl)
        {
            var lowerText = text.ToLower(CultureInfo.InvariantCulture);
            var isLink = lowerText.Contains("http:") || lowerText.Contains("https:");
            var httpOffset = 0;
            var postTagOffset = 0;

            preLinkText = "";
            postLinkText = "";
            linkUrl = "";

            if (isLink)
            {
                httpOffset = lowerText.IndexOf("http");
                postTagOffset = lowerText.IndexOfAny(new[] { ']', ' ', '\t' }, httpOffset);
                if (postTagOffset > 0)
                {
                    linkUrl = text.Substring(httpOffset, postTagOffset - httpOffset);
                    postLinkText = text.Substring(postTagOffset);
                }
                else
                    linkUrl = text.Substring(httpOffset);

                preLinkText = text.Substring(0, httpOffset);
            }

            return isLink;
        }

        /// <summary>
        /// Adds the text before the link as a plain inline of the run's kind and the link as an
        /// underlined inline, then sets text to the remainder so the caller can search it again.
        /// </summary>
        private static void ProcessLink(List<Inline> inlines, ref string text, string preLinkText, string postLinkText, string linkUrl, DataType dataType)
        {
            if (!string.IsNullOrEmpty(preLinkText))
            {
                inlines.Add(CreateInline(dataType, preLinkText));
            }

            if (!string.IsNullOrEmpty(linkUrl))
            {
                var link = CreateInline(dataType, linkUrl, true);
                link.MouseRightButtonUp += (o, mousevent) =>
                {
                    // Right-clicking starts a process only for an absolute URI with the http or
                    // https scheme; anything else is ignored.
                    if (Uri.TryCreate(linkUrl, UriKind.Absolute, out var uri) &&
                        (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                    {
                        Process.Start(uri.AbsoluteUri);
                    }
                };

                inlines.Add(link);
            }

            text = postLinkText;
        }

        /// <summary>
        /// Depending on the type, create a colored Inline.
        /// If link is true, Underline will be set and a tooltip will be added in case of Web address in the text 
        /// </summary>
        /// <param name="dataType">Run Type to be converted.</param>
        /// <param name="text">Text current processed.</param>
        /// <param name="isLink">Is the text a Link.</param>
        private static Inline CreateInline(DataType dataType, string text, bool isLink = false)
        {
            // Element values are black; attribute values, '=' and brackets are blue; CDATA is
            // orange; comments are green italic; attribute names are red; element names are brown.
            // Link variants of values, CDATA and comments are underlined, with a hand cursor and
            // this tooltip.
            var webTooltip = isLink ? "Right click to open " + text + " in a web browser." : "";

            switch (dataType)
            {
                case DataType.ElementValue:
                    if (isLink)
                    {
                        var runLink = new Underline(new Span(new Run(text)) { Foreground = Brushes.Black, Cursor = Cursors.Hand, ToolTip = webTooltip });
                        runLink.Foreground = Brushes.Blue;

                        return runLink;
                    }
                    else
                    {
                        return new Span(new Run(text)) { Foreground = Brushes.Black, Cursor = Cursors.IBeam };
                    }
                case DataType.AttributeValue:
                    if (isLink)
                    {
                        return new Underline(new Run(text)) { Foreground = Brushes.Blue, Cursor = Cursors.Hand, ToolTip = webTooltip };
                    }
                    else
                    {
                        return new Span(new Run(text)) { Foreground = Brushes.Blue, Cursor = Cursors.IBeam };
                    }
                case DataType.CDData:
                    if (isLink)
                    {
                        var runLink = new Underline(new Span(new Run(text)) { Foreground = Brushes.Orange, Cursor = Cursors.Hand, ToolTip = webTooltip });
                        runLink.Foreground = Brushes.Blue;

                        return runLink;
                    }
                    else
                    {
                        return new Span(new Run(text)) { Foreground = Brushes.Orange, Cursor = Cursors.IBeam };
                    }
                case DataType.Comment:
                    if (isLink)
                    {
                        var runLink = new Underline(new Italic(new Run(text)) { Foreground = Brushes.Green, Cursor = Cursors.Hand, ToolTip = webTooltip });
                        runLink.Foreground = Brushes.Blue;

                        return runLink;
                    }
                    else
                    {
                        return new Italic(new Run(text)) { Foreground = Brushes.Green, Cursor = Cursors.IBeam };
                    }
                case DataType.Attribute:
                    return new Span(new Run(text)) { Foreground = Brushes.Red, Cursor = Cursors.IBeam };
                case DataType.AttributeAssign:
                    return new Span(new Run(text)) { Foreground = Brushes.Blue, Cursor = Cursors.IBeam };
                case DataType.Bracket:
                    return new Span(new Run(text)) { Foreground = Brushes.Blue, Cursor = Cursors.IBeam };
                case DataType.Element:
                    return new Span(new Run(text)) { Foreground = Brushes.Brown, Cursor = Cursors.IBeam };

                // Every DataType member has a case above, so null is returned only for a value
                // outside the enum.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Wait on a background thread until all runs are processed
        /// without blocking the UI thread.
        /// </summary>
        /// <param name="sender">Sender objects</param>
        /// <param name="e">Event arguments.</param>
        private static void XMLRunWorker(object sender, DoWorkEventArgs e)
        {
            var data = e.Argument as WorkerData;

            // Runs on a pool thread and only polls CurrentIndex every 100 ms, leaving the actual
            // conversion to the timer ticks.
            while (data.CurrentIndex < data.Runs.Count)
            {
                if (data.CurrentIndex >= data.Runs.Count)
                    break;

                Thread.Sleep(IterationSleep);
            }

            // The timer is stopped once all runs are converted, and data becomes e.Result for
            // RunWorkerCompleted.
            data.Timer.IsEnabled = false;
            data.Timer.Stop();

            e.Result = data;
        }

        private static void RunProcessor_Tick(object sender, EventArgs e)
        {
            var timer = sender as DispatcherTimer;
            if (timer != null)
            {
                var data = timer.Tag as WorkerData;
                if (data != null)
                {
                    // Converts runs from CurrentIndex onward until the elapsed time passes
                    // MaxRunTime or none are left; the time is checked only after each run, so at
                    // least one run is handled per tick.
                    data.RunTime = NoElapsedTime;
                    var startTime = DateTime.Now;
                    var elapsed = NoElapsedTime;

                    while ((elapsed <= data.MaxRunTime) && (data.CurrentIndex < data.Runs.Count))
                    {
                        var run = data.Runs[data.CurrentIndex];
                        var text = run.RunText;
                        string postlink;
                        string prelink;
                        string link;

                        if (!string.IsNullOrEmpty(text))
                        {
                            while (ContainsURL(text, out prelink, out postlink, out link))
                            {
                                ProcessLink(data.Inlines, ref text, prelink, postlink, link, run.Type);
                            }

                            // Text left after the last link, or text with no link at all, becomes
                            // one inline of the run's kind.
                            if (!string.IsNullOrEmpty(text))
                            {
                                data.Inlines.Add(CreateInline(run.Type, text));
                            }
                        }
                        // Empty runs are skipped but still counted, so CurrentIndex reaches
                        // Runs.Count and the worker can finish.
                        data.CurrentIndex++;
                        elapsed = DateTime.Now - startTime;
                    }
                }
            }
        }
    }
}
