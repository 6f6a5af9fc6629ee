/*
 * Contract for a parameter with name, data type and length, placement fields such as position,
 * index, bit position, bitmask and shifts, plus process-item, scaling and operation settings.
 */
using System;
namespace SOLRELIO.Core
{
    public interface IParameter
    {
        string Name { get; }
        string DataType { get; }
        int Length { get; }
        object Value { get; set; }
        int Position { get; set; }
        string Group { get; set; }
        int Index { get; set; }
        int Bitmask { get; set; }
        int ShiftLeft { get; set; }
        int ShiftRight { get; set; }
        bool IsConstantParam { get; set; }
        int BitPosition { get; set; }
        object ProcessItemValue { get; set; }
        string ProcessItemName { get; set; } 
        string ScalingFactor { get; set; }
        string Operation { get; set; }
        /// <summary>
        /// Pack returns the parameter as bytes, and Unpack reads it back from a buffer.
        /// </summary>
        byte[] Pack();
        void Unpack(byte[] dataBuffer);
    }
}
