namespace LorvoTec
{
    //! unpacks the short codes typed on the keyboard. Each character of a code is a place in
    //! Alphabet, shifted on by the character code of the key at the same place (the key repeats).
    //! Shifted back, the first value is the command, the last is the sum of all the others modulo
    //! the alphabet's size, and the ones between are the data, as letters of Alphabet.
    public class SimplePacker
    {
        const string Alphabet = "0123456789abcdefghijklmnopqrstuvwxyz";

        //! false when the code has a character outside Alphabet, is shorter than two characters or
        //! fails its sum; Comm and Data are set only on success
        public static bool DePack(string Code, string Key, ref int Comm, ref string Data)
        {
            int N = Alphabet.Length;
            Code = Code.ToLower();
            if (Code.Length < 2)
            {
                return false;
            }

            int Sum = 0;
            int Command = 0;
            string Text = "";
            for (int i = 0; i < Code.Length; i++)
            {
                int Index = Alphabet.IndexOf(Code[i]);
                if (Index < 0)
                {
                    return false;
                }
                int Value = ((Index - Key[i % Key.Length]) % N + N) % N;
                if (i == Code.Length - 1)
                {
                    if (Value != Sum % N)
                    {
                        return false;
                    }
                }
                else
                {
                    Sum += Value;
                    if (i > 0)
                    {
                        Text += Alphabet[Value];
                    }
                    else
                    {
                        Command = Value;
                    }
                }
            }
            Comm = Command;
            Data = Text;
            return true;
        }
    }
}
