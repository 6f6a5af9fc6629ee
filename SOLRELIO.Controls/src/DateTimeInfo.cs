/*
 * Describes one segment of a date/time text: its text and format, start, length, editability and
 * DateTimePart.
 */
using System;

namespace SOLRELIO.Controls
{
    class DateTimeInfo
    {
        public string Content { get; set; }
        public string Format { get; set; }
        public bool IsReadOnly { get; set; }
        public int Length { get; set; }
        public int StartPosition { get; set; }
        public DateTimePart Type { get; set; }
    }
}
