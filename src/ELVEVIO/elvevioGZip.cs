/*
 * Decompresses a raw DEFLATE bit stream into a byte array whose size the caller supplies. inflate
 * reads each block header and hands the block to the stored, fixed or dynamic decoder. The
 * Huffman-coded decoders build lookup trees with createHuffmanTree and decode symbols through
 * inflateBlock, readCode and readBits. All helpers share one cursor passed by reference: the index
 * of the next byte to load, the byte being consumed, and the bit position inside it, where 0 means
 * the next read loads a fresh byte. Bits are taken least significant first, as DEFLATE stores
 * them.
 */
using System;

namespace ELVEVIO
{
    class elvevioGZip
    {
        /// <summary>
        /// Values of the two-bit block type field read in inflate.
        /// </summary>
        private const byte BTYPE_NONE   = 0x0;
        private const byte BTYPE_FIXED  = 0x1;
        private const byte BTYPE_DYNAMIC= 0x2;
        private const byte BTYPE_RESERVED= 0x3;

        /// <summary>
        /// Used as the 16-bit shift that packs two child indices into one tree node, and in
        /// decodeCodeLengths as the first repeat symbol.
        /// </summary>
        private const int MAX_BITS          = 16;
        /// <summary>
        /// Highest symbol index, not count, for each alphabet; createHuffmanTree reads
        /// bits[0..max_code] inclusive, so 287 covers 288 literal/length symbols.
        /// </summary>
        private const int MAX_CODE_LITERALS = 287;
        private const int MAX_CODE_DISTANCES= 31;
        private const int MAX_CODE_LENGTHS  = 18;

        /// <summary>
        /// Literal/length symbol that ends a compressed block.
        /// </summary>
        private const int EOB_CODE     = 256;


        /// <summary>
        /// Indexed by length symbol minus 257: the number of extra bits read after the symbol.
        /// </summary>
        private static byte[] length_extra_bits = {
		0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 2,
		3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 5, 5, 0, 99, 99 /* 99==invalid */
	};

        /// <summary>
        /// Base match length for each length symbol, to which the extra bits are added; symbol 266
        /// is index 9, base 13 with 1 extra bit, giving 13 or 14.
        /// </summary>
        private static short[] length_values = {
		3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31,
		35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258, 0, 0
	};

        /// <summary>
        /// Extra bits per distance symbol; paired with distance_values, symbol 4 means base 5 plus
        /// 1 extra bit, so 5 or 6 bytes back.
        /// </summary>
        private static byte[] distance_extra_bits = {
		0, 0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6,
		7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13
	};

        /// <summary>
        /// Base backward distance for each distance symbol 0 to 29.
        /// </summary>
        private static short[] distance_values =  {
		1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193,
		257, 385, 513, 769, 1025, 1537, 2049, 3073, 4097, 6145,
		8193, 12289, 16385, 24577
	};

        /// <summary>
        /// Order in which the 3-bit code-length-code lengths appear in a dynamic block header.
        /// </summary>
        private static byte[] dynamic_length_order =  {
		16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15
	};

        /// <summary>
        /// Private, so the class is used only through its static methods.
        /// </summary>
        private elvevioGZip()
        {
        }

        /// <summary>
        /// iUncompSize must be at least the decompressed size: blocks write straight into the
        /// array, and writing past its end raises IndexOutOfRangeException. Returns null as soon as
        /// a block has the reserved type 3.
        /// </summary>
        public static byte[] inflate(byte[] pSrc, uint iUncompSize)
        {
            int cBlock, 

            iBufferIdx = 0, 
            iUncompressedIdx = 0, 
            iBufferBit=0, 

            btype;
            
            byte[] pUncompressed = new byte[iUncompSize];
            
            // Starting with iBufferBit at 0 makes the first readBits load pSrc[0].
            int iBufferByte = 0;

            do
            {
                // The first header bit marks the last block; the loop runs until a block with this
                // bit set has been decoded.
                cBlock = readBits(1, pSrc, ref iBufferIdx, ref iBufferByte, ref iBufferBit);
                btype = readBits(2, pSrc, ref iBufferIdx, ref iBufferByte, ref iBufferBit);

                if (btype == BTYPE_NONE)
                {
                    inflateStored(pUncompressed, ref iUncompressedIdx, pSrc, ref iBufferIdx, ref iBufferByte, ref iBufferBit);
                }
                else if (btype == BTYPE_FIXED)
                {
                    inflateFixed(pUncompressed, ref iUncompressedIdx, pSrc, ref iBufferIdx, ref iBufferByte, ref iBufferBit);
                }
                else if (btype == BTYPE_DYNAMIC)
                {
                    inflateDynamic(pUncompressed, ref iUncompressedIdx, pSrc, ref iBufferIdx, ref iBufferByte, ref iBufferBit);
                }
                else
                {
                    pUncompressed = null;
                    return null;
                }
            } while (cBlock == 0);

            return pUncompressed;
        }

        /// <summary>
        /// A stored block's bytes start on the next byte boundary after its header, so any bits
        /// left in the current byte are dropped.
        /// </summary>
        private static void inflateStored(byte[] pUncompressed, ref int iUncompressedIdx, byte[] pBuffer, ref int iBufferIdx, ref int iBufferByte, ref int iBufferBit)
        {
            int len;

            // Align to byte jump...
            iBufferBit = 0;

            // With iBufferBit at 0, readBits loads fresh bytes and ends at bit 0 again after 16
            // bits, so iBufferIdx then points at the first raw byte.
            len = readBits(16, pBuffer, ref iBufferIdx, ref iBufferByte, ref iBufferBit);
            readBits(16, pBuffer, ref iBufferIdx, ref iBufferByte, ref iBufferBit);        // One's complement of `len'

            // Copy raw bytes
            Array.Copy(pBuffer, iBufferIdx, pUncompressed, iUncompressedIdx, len);
            // Both cursors move past the copied run, and the bit position stays 0 for the next
            // block header.
            iBufferIdx += len;
            iUncompressedIdx += len;
        }


        /// <summary>
        /// Builds the fixed code trees on every call and decodes one block with them.
        /// </summary>
        private static void inflateFixed(byte[] pUncompressed, ref int iUncompressedIdx, byte[] pBuffer, ref int iBufferIdx, ref int iBufferByte, ref int iBufferBit)
        {
            int i; 

            // Fixed literal/length code lengths: symbols 0-143 take 8 bits, 144-255 take 9,
            // 256-279 take 7 and 280-287 take 8.
            byte[] literal_bits = new byte[288];

            for (i = 0; i < 144; i++) 
                literal_bits[i] = 8;

            for ( ; i < 256; i++)
                literal_bits[i] = 9;

            for ( ; i < 280; i++)
                literal_bits[i] = 7;

            for ( ; i < 288; i++)
                literal_bits[i] = 8;

            // With 24 codes of length 7, 152 of length 8 and 112 of length 9, the first codes are
            // 0, 48 and 400, so symbol 256 gets 0000000 and literal 0 gets 00110000.
            int[] literal_tree = createHuffmanTree(literal_bits, MAX_CODE_LITERALS);

            // All 32 distance symbols use 5-bit codes.
            byte[] distance_bits = new byte[32];
            for (i = 0; i < 32; i++)
                distance_bits[i] = 5;

            int[] distance_tree = createHuffmanTree(distance_bits, MAX_CODE_DISTANCES);

                inflateBlock(literal_tree, distance_tree,
                         pUncompressed, ref iUncompressedIdx,
                         pBuffer, ref iBufferIdx, ref iBufferByte, ref iBufferBit);
        }

        /// <summary>
        /// The header gives the alphabet sizes: hlit literal/length codes (257-288), hdist distance
        /// codes (1-32) and hclen code-length codes (4-19).
        /// </summary>
        private static void inflateDynamic(byte[] pUncompressed, ref int iUncompressedIdx, byte[] pBuffer, ref int iBufferIdx, ref int iBufferByte, ref int iBufferBit)
        {
            int
            hlit, hdist, hclen,
            i;

            hlit = readBits(5, pBuffer, ref iBufferIdx, ref iBufferByte, ref iBufferBit) + 257;
            hdist = readBits(5, pBuffer, ref iBufferIdx, ref iBufferByte, ref iBufferBit) + 1;
            hclen = readBits(4, pBuffer, ref iBufferIdx, ref iBufferByte, ref iBufferBit) + 4;

            // Code-length-code lengths are stored in dynamic_length_order; any of the 19 not read
            // stay 0 and get no code.
            byte[] length_bits  = new byte[19];
            for (i = 0; i < hclen; i ++)
            {
                length_bits[dynamic_length_order[i]] = (byte) readBits(3, pBuffer, ref iBufferIdx, ref iBufferByte, ref iBufferBit);

            }

            int[] length_tree = createHuffmanTree(length_bits, MAX_CODE_LENGTHS);

            // The literal/length and distance code lengths are one run-length-coded sequence, so a
            // repeat run may cross from the one into the other.
            byte[] litlen_bits = decodeCodeLengths(length_tree, hlit + hdist, pBuffer, ref iBufferIdx, ref iBufferByte, ref iBufferBit);
            // Passing hlit-1 as max_code limits the literal tree to the first hlit lengths.
            int[] literal_tree = createHuffmanTree(litlen_bits, hlit-1);

            // The distance lengths follow the literal lengths in the same sequence, so they are
            // copied out to start at index 0.
            byte[] distlen_bits = new byte[hdist];
            Array.Copy(litlen_bits, hlit, distlen_bits, 0, hdist);
            int[] distance_tree = createHuffmanTree(distlen_bits, hdist-1);

            inflateBlock(literal_tree, distance_tree,
                         pUncompressed, ref iUncompressedIdx,
                         pBuffer, ref iBufferIdx, ref iBufferByte, ref iBufferBit);
        }

        /// <summary>
        /// Decodes symbols until end-of-block: below 256 a literal byte is appended; above it, a
        /// length symbol and then a distance symbol copy earlier output.
        /// </summary>
        private static void inflateBlock(int[] literal_tree, int[] distance_tree,
                         byte[] pUncompressed, ref int iUncompressedIdx,
                         byte[] pBuffer, ref int iBufferIdx, ref int iBufferByte, ref int iBufferBit)
        {
            int symbol=0;

            int extra_bits=0;
            int adr;
            int i;

            while ((symbol = readCode(literal_tree, pBuffer, ref iBufferIdx, ref iBufferByte, ref iBufferBit)) != EOB_CODE)
            {
                if (symbol > EOB_CODE)
                {
                    /* [Range 257-285] */
                    int len;
                    symbol-=257;
                    len = length_values[symbol];
                    extra_bits = length_extra_bits[symbol];
                    if (extra_bits > 0)
                        len += readBits(extra_bits, pBuffer, ref iBufferIdx, ref iBufferByte, ref iBufferBit);
 
                    symbol = readCode(distance_tree, pBuffer, ref iBufferIdx, ref iBufferByte, ref iBufferBit);
                    adr = distance_values[symbol];
                    extra_bits = distance_extra_bits[symbol];
                    if (extra_bits > 0)
                        adr += readBits(extra_bits, pBuffer, ref iBufferIdx, ref iBufferByte, ref iBufferBit);

                    // The copy goes byte by byte from adr bytes back, so a distance shorter than
                    // the length repeats output just written; distance 1 with length 5 writes the
                    // last byte five more times.
                    int src = iUncompressedIdx - adr;
                    for (i = 0; i < len; i++)
                    {
                        pUncompressed[iUncompressedIdx++] = pUncompressed[src + i];
                    }
                }
                else
                {
                    pUncompressed[iUncompressedIdx++] = (byte) symbol;
                }
            }
        }

        /// <summary>
        /// Returns the next n bits as an integer, least significant bit first. If iBufferBit is
        /// nonzero, the unused high bits of iBufferByte come first, and each further byte is
        /// shifted in above them.
        /// </summary>
        private static int readBits(int n, byte[] pBuffer, ref int iBufferIdx, ref int iBufferByte, ref int iBufferBit)
        {
            int i, x, j;

            x = (iBufferBit == 0) ? iBufferByte=(pBuffer[iBufferIdx++] & 0xFF) : (iBufferByte >> iBufferBit);

            for (i = x, j = 8 - iBufferBit; j < n; j += 8)
            {
                iBufferByte = pBuffer[iBufferIdx++] & 0xFF;
                i |= iBufferByte << j;
            }
            // Precedence makes this (iBufferBit + n) & 7: bit 5 plus 5 bits leaves position 2 of
            // the last loaded byte, while a multiple of 8 leaves 0 and forces a fresh load next
            // time.
            iBufferBit = iBufferBit + n & 7;
            return i & ((1 << n) - 1);
        }
        /// <summary>
        /// Walks the tree one bit at a time from the root: a 0 bit follows the child index in a
        /// node's high 16 bits, a 1 bit the low 16 bits. Leaves have the sign bit set, which ends
        /// the loop, and their low 16 bits are the symbol.
        /// </summary>
        private static int readCode(int[] tree, byte[] pBuffer, ref int iBufferIdx, ref int iBufferByte, ref int iBufferBit)
        {
            int i = tree[0];
    
            while (i >= 0)
            {
                if (iBufferBit == 0)
                    iBufferByte = pBuffer[iBufferIdx++] & 0xFF;

                i = ((iBufferByte & (1 << iBufferBit)) == 0) ? tree[i >> MAX_BITS] : tree[i & 65535];

                iBufferBit = iBufferBit + 1 & 7;
            }
            return i & 65535;
        }

        /// <summary>
        /// Builds a canonical Huffman tree from code lengths bits[0..max_code], where length 0
        /// means the symbol has no code. Codes are assigned in symbol order within each length and
        /// inserted most significant bit first, the order in which readCode consumes them.
        /// </summary>
        private static int[] createHuffmanTree(byte[] bits, int max_code)
        {
            uint n;
            int i,sym,code=0;

            int[] offs = new int[17];
            int[] bit_count = new int[17];

            for (n = 0; n <= max_code; n++) 
                bit_count[bits[n]]++;

            // Zero-length symbols must not take part in code numbering.
            bit_count[0] = 0;

            for (n = 1; n <= 16; n++) 
            {
                // offs[n] becomes the first code of length n: twice the sum of the previous first
                // code and the count of length n-1.
                offs[n] = code = ((code + bit_count[n-1]) << 1);
            }

            // Node 0 is the root; new nodes take indices from 1 upward.
            int[] tree = new int[(max_code << 1) + MAX_BITS];

            int max_node=1;
            for (n = 0; n <= max_code; n++) 
            {
                sym = bits[n];
                if (sym != 0)
                {
                    // Incrementing offs gives the next symbol of the same length the following
                    // code.
                    code = offs[sym]++;
                    int node=0;
                    for (i = sym - 1; i >= 0; i--)
                    {
                        int v;
                        v = code & (1 << i);
                        if (v == 0)
                        {
                            int j = tree[node] >> MAX_BITS;
                            if (j == 0)
                            {
                                tree[node] |= max_node << MAX_BITS;
                                node = (max_node++);
                            }
                            else
                                node = j;
                        }
                        else
                        {
                            int j = tree[node] & 65535;
                            if (j == 0)
                            {
                                tree[node] |= max_node;
                                node = (max_node++);
                            }
                            else
                                node = j;
                        }
                    }
                    // Replaces the final node with a leaf holding the symbol, marked by the sign
                    // bit.
                    tree[node] = ((int) n) | (Int32.MinValue); // 0x80000000
                }
            }
            return tree;
        }

        /// <summary>
        /// Reads count code lengths with the code-length tree. Symbols 0-15 are lengths; 16 repeats
        /// the previous length 3-6 times, 17 writes 3-10 zeros and 18 writes 11-138 zeros, each
        /// count coming from 2, 3 or 7 extra bits.
        /// </summary>
        private static byte[] decodeCodeLengths(int[] length_tree, int count,
                         byte[] pBuffer, ref int iBufferIdx, ref int iBufferByte, ref int iBufferBit)
        {
            int n = 0;
            int sym = 0;

            byte[]bits = new byte[count];

            // Keeps the last length written, which symbol 16 repeats.
            int len=0;
            while (n < count)
            {
                sym = readCode(length_tree, pBuffer, ref iBufferIdx, ref iBufferByte, ref iBufferBit);
                if (sym >= MAX_BITS)
                {
                    int i;

                    /* MAX_BITS == 16 */
                    if (sym == 16)
                    {
                        i = 3 + readBits(2, pBuffer, ref iBufferIdx, ref iBufferByte, ref iBufferBit);
                        sym = len;
                    }
                    else
                    {
                        if (sym == 17)
                            i = 3 + readBits(3, pBuffer, ref iBufferIdx, ref iBufferByte, ref iBufferBit);
                        else
                            i = 11 + readBits(7, pBuffer, ref iBufferIdx, ref iBufferByte, ref iBufferBit);

                        // Runs from 17 and 18 write zeros and reset the remembered length to 0; 18
                        // with extra value 5 gives 16 zeros.
                        sym = 0;
                    }

                    while (i-- > 0)
                        bits[n++] = (byte) sym;
                }
                else
                {
                    // The array starts zeroed, so a length of 0 only needs the index advanced.
                    if (sym != 0)
                        bits[n++] = (byte) sym;
                    else
                        n++;
                }

                len = sym;
            }

            return bits;
        }
    }
}
