/*
 * Draws an int with a SpriteBatch one character at a time, using cached one-character strings
 * instead of formatting the number into a new string. The caller can add a "$" prefix and can
 * centre the text on the given position. Int32.MinValue is drawn from a stored string, because
 * negating it would overflow. The method returns the position just past the last character drawn,
 * so the caller can keep drawing from there.
 */
using System;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SolnoVo
{
public static class SpriteBatchExtensions

{

    /// <summary>
    /// Indexed by digit value, so digits[7] is "7".
    /// </summary>
    private static string[] digits = new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };

    private static string money = "$";

    private static string minus = "-";

    private static readonly string minValue = Int32.MinValue.ToString(CultureInfo.InvariantCulture);

    /// <summary>
    /// The buffers hold one entry per digit, least significant first, together with each digit's
    /// measured width. Ten entries is enough because the largest magnitude reached, 2147483647, has
    /// ten digits. The buffers are static and shared by every call.
    /// </summary>
    private static string[] charBuffer = new string[10];
    private static float[] widthBuffer = new float[10];

    public static Vector2 DrawInt32(this SpriteBatch spriteBatch, SpriteFont spriteFont, int value, Vector2 position, Color color, bool moneySymbol, bool centerText)

    {

        if (spriteBatch == null)

        { throw new ArgumentNullException("spriteBatch"); }



        if (spriteFont == null)

        { throw new ArgumentNullException("spriteFont"); }



        //This is how we draw the text one character at a time!

        Vector2 startPosition = position;
        Vector2 firstLetter = position;

        if (value == Int32.MinValue)
        {
            if (centerText == true)
            {
                // The width of the text actually drawn: "$" when shown, then the number.
                int minValueWidth = (int)spriteFont.MeasureString(SpriteBatchExtensions.minValue).X;
                if (moneySymbol == true)
                {
                    minValueWidth += (int)spriteFont.MeasureString(SpriteBatchExtensions.money).X;
                }
                startPosition.X = firstLetter.X - (minValueWidth / 2);
                // When centring, the drawing point also moves up by half the height of "$", which
                // stands in for the line height.
                startPosition.Y = firstLetter.Y - (spriteFont.MeasureString(SpriteBatchExtensions.money).Y / 2);
                position = startPosition;
            }
            
            if (moneySymbol == true)
            {
                startPosition.X += spriteFont.MeasureString(SpriteBatchExtensions.money).X;
                spriteBatch.DrawString(spriteFont, SpriteBatchExtensions.money, position, color);
                position = startPosition;
            }
            
            startPosition.X += spriteFont.MeasureString(SpriteBatchExtensions.minValue).X;
            spriteBatch.DrawString(spriteFont, SpriteBatchExtensions.minValue, position, color);
            position = startPosition;
            
        }
        else
        {
            int numDigits = 0;
            int nextDigit;
            // A negative number is drawn as "-" and its digits, after "$" when shown.
            bool negative = value < 0;
            if (negative)
            {
                value = -value;
            }
            // The do-while runs at least once, so a value of 0 still buffers a single "0". For
            // example, 305 buffers "5", "0", "3" in that order.
            do
            {
                
                nextDigit = value % 10;
                value /= 10;
                charBuffer[numDigits] = SpriteBatchExtensions.digits[nextDigit];
                widthBuffer[numDigits] = spriteFont.MeasureString(SpriteBatchExtensions.digits[nextDigit]).X;
                
                numDigits++;
            } while (value > 0);

            float widthOfString = 0.0F;

            if (centerText == true)
            {
                if (moneySymbol == true)
                {
                    widthOfString += spriteFont.MeasureString(money).X;
                }
                if (negative)
                {
                    widthOfString += spriteFont.MeasureString(minus).X;
                }
                // The total width of the digits, plus "$" and "-" when shown, is found before
                // drawing so the whole string can be centred.
                for (int i = numDigits - 1; i >= 0; i--)
                {

                    widthOfString += widthBuffer[i];
                }

                // Example: a total width of 60 at X 400 starts drawing at X 370.
                startPosition.X = firstLetter.X - (widthOfString / 2);
                startPosition.Y = firstLetter.Y - (spriteFont.MeasureString(money).Y / 2);
                position = startPosition;
            }

            if (moneySymbol == true)
            {

                startPosition.X += spriteFont.MeasureString(money).X;
                spriteBatch.DrawString(spriteFont, money, position, color);
                position = startPosition;
            }

            if (negative)
            {
                startPosition.X += spriteFont.MeasureString(minus).X;
                spriteBatch.DrawString(spriteFont, minus, position, color);
                position = startPosition;
            }

            // Reading the buffer backwards draws the most significant digit first. Each digit
            // moves the pen right by its own width, so proportional fonts space correctly.
            for (int i = numDigits - 1; i >= 0; i--)
            {
                startPosition.X += widthBuffer[i];
                spriteBatch.DrawString(spriteFont, charBuffer[i], position, color);
                position = startPosition;
            }
        }

        // When centred, the returned Y is the shifted top, not the Y that was passed in.
        return position;

    }

}
}
