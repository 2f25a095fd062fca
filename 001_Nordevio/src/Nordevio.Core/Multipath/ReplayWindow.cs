using System;

namespace Tunnel;

/// <summary>Accepts each sequence number once: a bitmap of the last <c>size</c> numbers below the highest seen.</summary>
internal sealed class ReplayWindow
{
    private readonly ulong[] _seen;
    private readonly uint _size;
    private uint _highest;
    private bool _any;

    public ReplayWindow(int size)
    {
        _size = (uint)size;
        _seen = new ulong[(size + 63) / 64];
    }

    public bool Accept(uint seq)
    {
        lock (_seen)
        {
            if (_any && seq <= _highest)
            {
                uint age = _highest - seq;
                if (age >= _size || IsSet(seq))
                {
                    return false;
                }
            }
            else
            {
                uint advance = _any ? seq - _highest : _size;
                for (uint i = 1; i <= Math.Min(advance, _size); i++)
                {
                    Clear(_highest + i);
                }

                _highest = seq;
                _any = true;
            }

            Set(seq);
            return true;
        }
    }

    private bool IsSet(uint seq) => (_seen[seq % _size / 64] & (1UL << (int)(seq % _size % 64))) != 0;

    private void Set(uint seq) => _seen[seq % _size / 64] |= 1UL << (int)(seq % _size % 64);

    private void Clear(uint seq) => _seen[seq % _size / 64] &= ~(1UL << (int)(seq % _size % 64));
}
