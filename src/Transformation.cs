/*
 * Steps through every combination of input encoding, output encoding, line ending and special
 * filter, and rewrites text under the current combination. Callers run Apply with the current
 * settings, then call Next until Done is set; DoneCount counts the calls to Next. Next advances
 * like an odometer, with the input encoding changing fastest and the special filter slowest.
 */
using System;
using System.Linq;
using System.Text;

namespace ExGPG
{
    public class Transformation
    {
        public long TotalCount
        {
            // The result is the product of all four dimensions, with each of the two encoding
            // slots contributing the five entries of Encodings.
            get { return Encodings.Length * Encodings.Length * Enum.GetValues(typeof(LineEndings)).Length * Enum.GetValues(typeof(SpeicalFilter)).Length; }
        }
        private readonly Encoding[] Encodings = new[] { Encoding.UTF8, Encoding.UTF7, Encoding.ASCII, Encoding.GetEncoding(1250), Encoding.GetEncoding(850) };
        private int inputEncodingIndex;
        private int outputEncodingIndex;
        private LineEndings lineEnding;
        private SpeicalFilter specialFilter;

        public bool Done { get; private set; }
        public long DoneCount { get; private set; }

        public Transformation()
        {
            Done = false;
            DoneCount = 0;

            inputEncodingIndex = 0;
            outputEncodingIndex = 0;
            lineEnding = LineEndings.CarriageReturn;
            specialFilter = SpeicalFilter.None;
        }

        public string Apply(string input)
        {
            // Encodes the text with the input encoding and decodes the resulting bytes with the
            // output encoding, reproducing the garbling seen when text is read in the wrong
            // character set. For example, the two UTF-8 bytes of "é", decoded with code page 1250,
            // come back as two separate characters.
            input = OutputEncoding.GetString(InputEncoding.GetBytes(input));

            // All breaks are first normalised to "\n" and then converted to the chosen ending.
            // "\r\n" is replaced before a lone "\r" so that each pair becomes one break, not two.
            input = input.Replace("\r\n", "\n");
            input = input.Replace("\r", "\n");
            input = input.Replace("\n", LineEnding);

            switch (specialFilter)
            {
                case SpeicalFilter.SciFiDistorted:
                    // Joins lines that were broken and indented by six spaces. The form followed
                    // by ">" is handled first, so a quote marker is kept without an inserted
                    // space.
                    input = input.Replace(LineEnding + "      >", ">");
                    input = input.Replace(LineEnding + "      ", " ");
                    break;
                default:
                    break;
            }

            {
                const string opening = "HYPERLINK \"";
                const string closing = "\"";

                // Removes each HYPERLINK field marker together with its quoted target, up to and
                // including the closing quote. A marker with no closing quote is left as it is.
                while (input.Contains(opening))
                {
                    var openingIndex = input.IndexOf(opening);
                    var closingIndex = input.IndexOf(closing, openingIndex + opening.Length);
                    if (closingIndex < 0)
                        break;

                    input = input.Substring(0, openingIndex)
                        + input.Substring(closingIndex + 1);
                }
            }

            return input;
        }

        private Encoding InputEncoding
        {
            get { return Encodings[inputEncodingIndex]; }
        }
        private Encoding OutputEncoding
        {
            get { return Encodings[outputEncodingIndex]; }
        }
        private string LineEnding
        {
            get
            {
                switch (lineEnding)
                {
                    case LineEndings.LineFeed:
                        return "\n";
                    case LineEndings.CarriageReturn:
                        return "\r";
                    case LineEndings.CarriageReturnAndLineFeed:
                        return "\r\n";
                    default:
                        throw new InvalidOperationException();
                }
            }
        }

        public void Next()
        {
            if (inputEncodingIndex + 1 < Encodings.Length)
            {
                inputEncodingIndex++;
            }
            else
            {
                inputEncodingIndex = 0;

                if (outputEncodingIndex + 1 < Encodings.Length)
                {
                    outputEncodingIndex++;
                }
                else
                {
                    outputEncodingIndex = 0;

                    // Line endings and filters advance with ++ and wrap by comparing against their
                    // last member, so this depends on the enum members being consecutive values.
                    if (lineEnding < LineEndings.CarriageReturnAndLineFeed)
                    {
                        lineEnding++;
                    }
                    else
                    {
                        lineEnding = LineEndings.CarriageReturn;

                        if (specialFilter < SpeicalFilter.SciFiDistorted)
                        {
                            specialFilter++;
                        }
                        else
                        {
                            specialFilter = SpeicalFilter.None;
                            // Done is set only on the call that wraps every dimension back to its
                            // starting value at once.
                            Done = true;
                        }
                    }
                }
            }

            DoneCount++;
        }
    }
}
