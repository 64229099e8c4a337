namespace GreenLightProject.Pack
{
    using System;
    using System.Collections.Generic;
    using LorvoTec;

    /// <summary>
    /// The ScorePacker class takes a score and a player name, and generates a char string
    /// that encodes the score such that it can be decoded by the class from just the name and
    /// the string.
    /// </summary>
    internal class ScorePacker
    {
        // When the primary multiplier grows beyond this value, switch to using dbl mult operations
        // instead.
        private const int MaxParam = 77;

        /// <summary>
        /// Random number generator to keep the strings seeming fairly random.
        /// </summary>
        private Random m_Random;

        /// <summary>
        /// The encoded instructions for the score.
        /// </summary>
        private List<PackComm> m_Comms;

        /// <summary>
        /// Initializes a new instance of the ScorePacker class.
        /// </summary>
        public ScorePacker()
        {
            // Fixed seed, so the same name and score always give the same code from a fresh
            // packer.
            m_Random = new Random(5);
            m_Comms = new List<PackComm>();
        }

        /// <summary>
        /// Finds the highest power of a base that stays below an upper value.
        /// </summary>
        /// <param name="lbase">Base power.</param>
        /// <param name="upper">Highest value to allow the power to reach.</param>
        /// <param name="final">The final power returned.</param>
        /// <returns>Final power.</returns>
        private int CheckPower(ulong lbase, ulong upper, out ulong final)
        {
            // Raises lbase until it reaches or passes upper, then steps back one power; e.g. base
            // 100 and upper 25000 give 100^2 = 10000 and return 2. A base of 0 or 1 never grows,
            // so the loop does not end.
            int Power = 1;
            final = lbase;
            while (final < upper)
            {
                final = final * lbase;
                Power++;
            }            
            final = final / lbase;
            return Power - 1;
        }

        /// <summary>
        /// Adds an exponential component to the score encoding. Finds the exponent that brings the name
        /// value closest to the score from below. Updates the comm list with the command.
        /// </summary>
        /// <param name="ScoreLong"></param>
        /// <param name="PlayerName"></param>
        /// <returns>The remainder after accounting for the largest power found.</returns>
        private ulong DoPower(ulong ScoreLong, string PlayerName)
        {
            int i;
            int nameLen = PlayerName.Length;
            ulong remainder = ScoreLong;
            ulong working = ScoreLong;
            PackComm bestPower = new PackComm();
            
            // Goes through the name at random, testing power operations for each letter.
            for (i = 0; i < nameLen; i++)
            {
                int chanceIndex = m_Random.Next(nameLen);
                ulong chanceValue = (ulong)PlayerName[chanceIndex];
                ulong value;
                // Each try measures its remainder from the full score, keeping the letter and
                // power that leave the least.
                int localPower = CheckPower(chanceValue, ScoreLong, out value);
                remainder = ScoreLong - value;
                if (remainder < working)
                {
                    bestPower.Op = PackOps.Power;
                    bestPower.Target = chanceIndex;
                    bestPower.Param1 = localPower;
                    working = remainder;
                }
            }
            // A score of zero leaves no letter power below it, so no power is added.
            if (working < ScoreLong)
            {
                m_Comms.Add(bestPower);
            }
            return working;
        }

        private ulong DoMult(ulong ScoreLong, string PlayerName)
        {
            int nameLen = PlayerName.Length;
            ulong ret = 0;
            int Retries = 0;
            int chanceIndex = 0;
            ulong chanceValue = 0;

            // Ideally we'd sort the letters from highest value to lowest.
            // Going through them in a random manner can post all sorts of silly values
            // that can't at the time be encoded.
            while (ret == 0 && Retries < nameLen)
            {
                Retries++;
                chanceIndex = m_Random.Next(nameLen);
                chanceValue = (ulong)PlayerName[chanceIndex];
                // C# rounds down integer divides.
                ret = ScoreLong / chanceValue;
            }

            // Too big for the routine to handle.
            if (ret == 0)
            {
                return ScoreLong;
            }

            // Quotients above 154 do not fit DblMult, so 154 is taken and the rest is left to the
            // next command.
            if (ret > 2 * MaxParam)
            {
                ret = 2 * MaxParam;
            }

            PackComm pk = new PackComm();
            pk.Target = chanceIndex;
            pk.Op = PackOps.Mult;
            pk.Param1 = (int)ret;
            // Use the dual multiplier if the standard one is at its limit.
            if (pk.Param1 > MaxParam)
            {
                // DblMult stores the quotient as 77 plus an extra part, e.g. 100 becomes 77 + 23.
                // The extra part must itself fit in 77, so quotients are held to 154 above.
                pk.Param2 = pk.Param1 - MaxParam;
                pk.Param1 = MaxParam;
                pk.Op = PackOps.DblMult;
            }
            m_Comms.Add(pk);
            return ScoreLong - ret * chanceValue;
        }

        /// <summary>
        /// Adds a final additive component to the coded score.
        /// </summary>
        /// <param name="ScoreLong">The remainder to set.</param>
        /// <returns>True if successful. False if not.</returns>
        private bool DoAdd(ulong ScoreLong)
        {
            if (ScoreLong <= MaxParam)
            {
                PackComm PackCommAdd = new PackComm();
                PackCommAdd.Target = 0;
                PackCommAdd.Op = PackOps.Add;
                PackCommAdd.Param1 = (int)ScoreLong;
                m_Comms.Add(PackCommAdd);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates a list of instructions from the player name and score.
        /// Adds them to the member list.
        /// </summary>
        /// <param name="Score">The score accumulate for our play through.</param>
        /// <param name="PlayerName">The player's name.</param>
        private void ScoreToComms(uint Score, string PlayerName)
        {
            m_Comms.Clear();
            ulong LocalScore = Score;
            ulong Remainder = DoPower(LocalScore, PlayerName);
            // When the power covers less than half the score, the power term is multiplied
            // instead; e.g. score 25000 and power 10000 give multiplier 2 and leave 5000.
            if (Remainder > LocalScore / 2)
            {
                ulong remPower = LocalScore - Remainder;
                ulong remMult = LocalScore / remPower;
                if (remMult > MaxParam)
                {
                    remMult = MaxParam;
                }
                PackComm comm = m_Comms[0];
                comm.Op = PackOps.PowerMult;
                comm.Param2 = (int)remMult;
                m_Comms[0] = comm;
                LocalScore -= remPower * remMult;
            }
            else
            {
                LocalScore = Remainder;
            }
            // Stops once the remainder is small enough to add directly; when no picked letter can
            // divide it, 77 of it is added directly instead.
            while (true)
            {
                if (DoAdd((uint)LocalScore))
                {
                    break;
                }
                ulong nextScore = DoMult(LocalScore, PlayerName);
                if (nextScore == LocalScore)
                {
                    DoAdd(MaxParam);
                    nextScore = LocalScore - MaxParam;
                }
                LocalScore = nextScore;
            }
        }

        /// <summary>
        /// Takes the commands in the member list and packs them up, with a check sum
        /// a command count, into a compact bit packed byte buffer.
        /// </summary>
        /// <param name="Buffer">The byte buffer that receives the packed values.</param>
        /// <param name="NameCount">The number of characters in the player name.</param>
        /// <param name="CheckSum">A checksum value.</param>
        /// <returns>The number of bytes in the final buffer.</returns>
        private uint PackCommands(byte[] Buffer, uint NameCount, uint CheckSum)
        {            
            RangeCoder coder = new RangeCoder(Buffer, (uint)Buffer.Length);

            // The command count comes first.
            coder.Pack((uint)m_Comms.Count, 10U);
            foreach (PackComm comm in m_Comms)
            {
                coder.Pack((uint)comm.Op, 5U);
                switch (comm.Op)
                {
                    case PackOps.Power:
                        coder.Pack((uint)comm.Target, NameCount);
                        coder.Pack((uint)comm.Param1, 6U);
                        break;

                    case PackOps.PowerMult:
                        coder.Pack((uint)comm.Target, NameCount);
                        coder.Pack((uint)comm.Param1, 6U);
                        coder.Pack((uint)comm.Param2, MaxParam + 1);
                        break;

                    case PackOps.Mult:
                        coder.Pack((uint)comm.Target, NameCount);
                        coder.Pack((uint)comm.Param1, MaxParam + 1);
                        break;

                    case PackOps.DblMult:
                        coder.Pack((uint)comm.Target, NameCount);
                        coder.Pack((uint)comm.Param1, MaxParam + 1);
                        coder.Pack((uint)comm.Param2, MaxParam + 1);
                        break;

                    case PackOps.Add:
                        coder.Pack((uint)comm.Param1, MaxParam + 1);
                        break;

                    default:
                        break;
                }
            }
            
            coder.Pack(CheckSum, 11U);
            // Command count modulo 5 is written as a trailing check that UnpackCommands compares.
            coder.Pack((uint)m_Comms.Count % 5, 5U);

            coder.Flush();

            return coder.GetNumBytesOut();

        }


        /// <summary>
        /// Takes a packed instruction sequence and unpacks it into the member command list, along with its
        /// checksum, while validating that its length is valid as well.
        /// </summary>
        /// <param name="Buffer">The byte buffer containing the packed data.</param>
        /// <param name="size">The number of bytes in the buffer.</param>
        /// <param name="NameCount">The number of characters in the player name.</param>
        /// <param name="checksum">A checksum value for the decoded instructions.</param>
        /// <returns>True if the instructions were successfully unpacked.</returns>
        private bool UnpackCommands(byte[] Buffer, uint size, uint NameCount, out uint checksum)
        {
            m_Comms.Clear();

            RangeDecoder decoder = new RangeDecoder(Buffer, size);

            // The command count comes first.
            uint Commands = decoder.Unpack(10U);

            for (uint i = 0; i < Commands; i++)
            {
                PackComm comm = new PackComm();
                comm.Op = (PackOps)decoder.Unpack(5U);
                switch (comm.Op)
                {
                    case PackOps.Power:
                        comm.Target = (int)decoder.Unpack(NameCount);
                        comm.Param1 = (int)decoder.Unpack(6U);
                        break;

                    case PackOps.PowerMult:
                        comm.Target = (int)decoder.Unpack(NameCount);
                        comm.Param1 = (int)decoder.Unpack(6U);
                        comm.Param2 = (int)decoder.Unpack(MaxParam + 1);
                        break;

                    case PackOps.Mult:
                        comm.Target = (int)decoder.Unpack(NameCount);
                        comm.Param1 = (int)decoder.Unpack(MaxParam + 1);
                        break;

                    case PackOps.DblMult:
                        comm.Target = (int)decoder.Unpack(NameCount);
                        comm.Param1 = (int)decoder.Unpack(MaxParam + 1);
                        comm.Param2 = (int)decoder.Unpack(MaxParam + 1);
                        break;

                    case PackOps.Add:
                        comm.Param1 = (int)decoder.Unpack(MaxParam + 1);
                        break;

                    default:
                        break;
                }
                if (decoder.IsOverflow())
                {
                    checksum = 0;
                    return false;
                }
                m_Comms.Add(comm);
            }

            checksum = decoder.Unpack(11U);
            return decoder.Unpack(5U) == Commands % 5;
        }

        /// <summary>
        /// Packs a Score value into a Char string using the player name as a key.
        /// </summary>
        /// <param name="PlayerName">The player name.</param>
        /// <param name="Score">The score achieved.</param>
        /// <returns>The packed char string.</returns>
        public string Pack(string PlayerName, uint Score)
        {
            ScoreToComms(Score, PlayerName);
            byte[] PackedInst = new byte[64];
            // The checksum is score modulo 11, so it is in 0 to 10 and fits the 11-value field.
            uint InstructionBytes = PackCommands(PackedInst, (uint)PlayerName.Length, Score % 11);

            byte[] PackedString = new byte[64];
            // Bytes are re-split into 5-bit values, each shown as 0 to 9 then A to V.
            BitChopper chopper = new BitChopper(PackedString, 64, 5);
            for( uint i=0; i<InstructionBytes; i++ ) {
                chopper.AddByte(PackedInst[i]);
            }
            chopper.Flush();
            string RetVal = "";
            for (uint i = 0; i < chopper.OutputByteCount(); i++)
            {
                char cc = (char)('0' + PackedString[i]);
                if (PackedString[i] >= 10)
                {
                    cc = (char)('A' + PackedString[i] - 10);
                }
                RetVal = RetVal + cc;
            }
            return RetVal;
        }

        /// <summary>
        /// Power function.
        /// </summary>
        /// <param name="b">Root value.</param>
        /// <param name="p">Power value.</param>
        /// <returns>Return the power of b to p.</returns>
        private ulong Power(ulong b, int p)
        {
            ulong current = 1;
            for (int i = 0; i < p; i++)
            {
                current *= b;
            }
            return current;
        }

        /// <summary>
        /// Takes the score string and unpacks the score that was created when this score string was generated.
        /// </summary>
        /// <param name="PlayerName">The name of the player used for the score string.</param>
        /// <param name="CodeString">The score string to be decoded.</param>
        /// <param name="Score">A 32 integer value to receive the unpacked score.</param>
        /// <returns>True if the score string is valid.</returns>
        public bool Unpack(string PlayerName, string CodeString, out uint Score)
        {
            CodeString = CodeString.ToUpper();
            // Codes longer than 16 characters are rejected before decoding.
            if (CodeString.Length > 16)
            {
                Score = 0;
                return false;
            }
            byte[] PackedInstructionBuffer = new byte[64];
            // Rebuild the byte buffer from the 5 bit values.
            BitChopper chopper = new BitChopper(PackedInstructionBuffer, 64, 8);
            for (int i = 0; i < CodeString.Length; i++)
            {
                int value = CodeString[i];
                // 58 is the code just after '9', so everything from ':' up is treated as a letter.
                if (value < 58)
                {
                    value -= '0';
                }
                else
                {
                    value -= 'A';
                    value += 10;
                }
                chopper.AddValue(value, 5);
            }
            chopper.Flush();
            uint checksum;

            // Validate the packed instructions, read them into the storage lists.
            if (!UnpackCommands(PackedInstructionBuffer, chopper.OutputByteCount(), (uint)PlayerName.Length, out checksum))
            {
                // Checksum failure
                Score = 0;
                return false;
            }

            // Process the commands with the player name
            ulong TScore = 0;
            foreach (PackComm comm in m_Comms)
            {
                // Target is range-limited by the name length, so it indexes within a name of that
                // length; an empty name fails here.
                ulong letter = PlayerName[comm.Target];
                switch (comm.Op)
                {
                    case PackOps.Power:
                        TScore += Power(letter, comm.Param1);
                        break;
                    case PackOps.PowerMult:
                        TScore += Power(letter, comm.Param1) * (ulong)comm.Param2;
                        break;
                    case PackOps.Mult:
                        TScore += letter * (ulong)comm.Param1;
                        break;
                    case PackOps.DblMult:
                        TScore += letter * (ulong)(comm.Param1 + comm.Param2);
                        break;
                    case PackOps.Add:
                        TScore += (ulong)comm.Param1;
                        break;
                }
            }
            // Copy across - because we want to end up with the 32 bit version of the score in SCORE.
            Score = (uint)TScore;
            // The checksum is validated against the 32 bit score.

            if (checksum != Score % 11)
            {
                Score = 0;
                return false;
            }
            return true;
        }

    }
}
