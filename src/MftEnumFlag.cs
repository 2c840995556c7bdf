/*
 * Bit flags that combine with bitwise OR, and each SORTANDFILTER variant sets the SORTANDFILTER
 * bit plus one more bit.
 */
using System;

[Flags]
enum MftEnumFlag
{
    SYNCMFT = 0b00000001,
    ASYNCMFT = 0b00000010,
    HARDWARE = 0b00000100,
    FIELDOFUSE = 0b00001000,
    LOCALMFT = 0b00010000,
    TRANSCODE_ONLY = 0b00100000,
    SORTANDFILTER = 0b01000000,
    SORTANDFILTER_APPROVED_ONLY = 0b11000000,
    SORTANDFILTER_WEB_ONLY = 0b101000000,
    SORTANDFILTER_WEB_ONLY_EDGEMODE = 0b1001000000,
    UNTRUSTED_STOREMFT = 0b10000000000,

    ALL = 0b000111111
}
