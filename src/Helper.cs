using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;


namespace SolnoVo
{
    public class Helper
    {
       

        /// <summary>
        /// Global Random Generator
        /// </summary>
        private static Random random = new Random();

        public static Random Random
        {
            get { return Helper.random; }
        }



        /// <summary>
        /// Returns a random float between min and max value
        /// </summary>
        public static float RandomBetween(float min, float max)
        {
            // Uniform in [min, max). Callers truncate with an int cast, so RandomBetween(5, 11.9)
            // yields 5..11.
            return min + (float)random.NextDouble() * (max-min);
        }



        /// <summary>
        /// Convert a Rotation (radian !) into a Vector2. 
        /// </summary>
        /// <remarks>
        /// Note that rotation is in RADIAN and not Degree.
        /// </remarks>
        public static Vector2 RotationToVector2(double rotation)
        {
            // Normalises to half-turns: π becomes 1.0, and a negative angle is shifted up by 2, so
            // -π/2 becomes 1.5.
            rotation = (float)(rotation / Math.PI);
            double x = 0;
            double y = 0;

            if (rotation < 0)
            {

                rotation += 2;
            }

            //rotate from bottom to right
            if (rotation >= 0 && rotation <= 0.5)
            {
                x = rotation * 2;
                y = -1.0 * (1.0 - x);          
            }
            
            //rotate from right to top
            else if (rotation >= 0.5 && rotation <= 1)
            {
                rotation -= 0.5;
                y = rotation * 2;
                x = 1.0 - y;
  
            }

            //rotate from top to left
            else if (rotation >= 1 && rotation <= 1.5)
            {
                rotation -= 1;
                x = rotation * 2;
                y = 1.0 - x;
                x *= -1.0;                         
            }

            //rotate from left to bottom
            else if (rotation >= 1.5 && rotation <= 2.0)
            {
                rotation -= 1.5;
                y = rotation * 2;
                x = -1.0 * (1.0 - y);
                y *= -1.0;             
            }

            Vector2 returnVector = new Vector2((float)x, (float)y);
            returnVector.Normalize();
            return returnVector;
        }

        /// <summary>
        /// Returns radians clockwise from straight up (0,-1): right (1,0) gives π/2, down gives π,
        /// left gives 3π/2.
        /// </summary>
        public static float RotateToFaceVelocity(Vector2 inputVector)
        {
            //angle in radians clockwise from 0 for the direction vector
            double returnRotation = 0;

            double velX = inputVector.X;
            double velY = inputVector.Y;
            double atanResult = 0.0;

            // Axis-aligned cases are returned directly so Atan never divides by zero.
            if(velY == 0.0)
            {
                if(velX > 0.0)
                {
                    return(float)((Math.PI / 2.0));
                }

                // Zero vector falls here and gives 3π/2.
                return (float)((3.0 * Math.PI) / 2.0);
            }

            if(velX == 0.0)
            {
                if(velY > 0.0)
                {
                    return (float)Math.PI;
                }

                return 0.0f;
            }

            // Atan(x/y) alone cannot tell opposite directions apart; the sign of velY picks the
            // half-turn. For (1,1): 1 - 0.25 = 0.75 half-turns, i.e. 3π/4.
            atanResult = Math.Atan(velX / velY);
            
            if(velY >= 0.0)
            {                
                returnRotation = 1.0;
                if(velX >= 0.0)
                {
                    returnRotation -=  atanResult / Math.PI;
                }
                else
                {
                    returnRotation -= atanResult / Math.PI;
                }
            }
            else
            {
                returnRotation = 0.0;
                if (velX >= 0.0)
                {
                    returnRotation -= atanResult / Math.PI;
                }
                else
                {
                    returnRotation -= atanResult / Math.PI;
                }
            }

            returnRotation *= Math.PI;

            return (float)returnRotation;
            
        }

        public static Vector2 NormalizeVector(Vector2 startPosition, Vector2 aimPoint)
        {
            // A zero-length difference has no direction; normalising it gives NaN components.
            Vector2 returnVector = new Vector2((aimPoint.X - startPosition.X), (aimPoint.Y - startPosition.Y));
            returnVector.Normalize();
            return returnVector;
            
        }


        /// <summary>
        /// Rotates rotationPoint by the specified radians around origin.
        /// </summary>
        /// <param name="origin">The point around which rotationPoint is rotated</param>
        /// <param name="radians">Radians rotated (not degrees!)</param>
        /// <param name="rotationPoint">The point that will be rotated</param>
        /// <returns>Vector2</returns>
        public static Vector2 RotatePoints(Vector2 origin, float radians, Vector2 rotationPoint)
        {
            Matrix rotation = Matrix.CreateRotationZ(radians);
            Vector2 rotatedPoint = Vector2.Transform(rotationPoint - origin, rotation);
            rotatedPoint += origin;
            return rotatedPoint;
        }

        public static Rectangle CalculateBoundingRectangle(Rectangle rectangle, float radians)
        {
             return CalculateBoundingRectangle(rectangle, radians, Vector2.Zero);
        }

        /// <summary>
        /// Calculates the axis aligned rectangle that bounds the input rectangle after a
        /// given rotation.
        /// </summary>
        /// <param name="rectangle">The rectangle to rotate</param>
        /// <param name="radians">the angle to rotate around</param>
        /// <param name="origin">The rotation origin point.
        /// if this is equal to Vector2.Zero the rectangle will be rotated about it's center</param>
        public static Rectangle CalculateBoundingRectangle(Rectangle rectangle, float radians, Vector2 origin)
        {

            Vector2 rectOrigin = origin;

            // A real origin of (0,0) cannot be asked for, since Zero is read as "use the centre".
            if (origin == Vector2.Zero)
            {
                rectOrigin = new Vector2(rectangle.Width / 2, rectangle.Height / 2);
            }
            // Create a matrix which translation to the rotation origin and the raw
            // rectangle position.
            Matrix transform = Matrix.CreateTranslation(new Vector3(-rectOrigin, 0f)) *
                               Matrix.CreateRotationZ(radians) *
                               Matrix.CreateTranslation(new Vector3(rectangle.X, rectangle.Y, 0f));

            // Calculate the new axis aligned bounding rectangle.
            Rectangle boundingRectangle = CalculateAxisAlignedBoundingRectangle(
                new Rectangle(0, 0, rectangle.Width, rectangle.Height), transform);

            //offset the bounding rectangle back to the center (where it was originally calculated from)
            //otherwise the bounding rectangle is increasingly offset toward 0,0
            boundingRectangle.X = boundingRectangle.X + (int)rectOrigin.X;
            // Adds the origin back because the transform translated the rectangle by -origin
            // before rotating.
            boundingRectangle.Y = boundingRectangle.Y + (int)rectOrigin.Y;
            return boundingRectangle;
        }

        /// <summary>
        /// Calculates the axis aligned rectangle that bounds the input rectangle
        /// after a transformation.
        /// </summary>
        /// <param name="rectangle">The rectangle to transform</param>
        /// <param name="transform">the matrix transformation</param>
        /// <returns>A bounding rectangle that contains the transformed rectangle</returns>
        public static Rectangle CalculateAxisAlignedBoundingRectangle(Rectangle rectangle,
            Matrix transform)
        {
            //the corners of the rectangle before transformation
            Vector2 topLeft = new Vector2(rectangle.Left, rectangle.Top);
            Vector2 topRight = new Vector2(rectangle.Right, rectangle.Top);
            Vector2 buttomLeft = new Vector2(rectangle.Left, rectangle.Bottom);
            Vector2 buttomRight = new Vector2(rectangle.Right, rectangle.Bottom);

            //transform the corners of the rectangle
            Vector2.Transform(ref topLeft, ref transform, out topLeft);
            Vector2.Transform(ref topRight, ref transform, out topRight);
            Vector2.Transform(ref buttomLeft, ref transform, out buttomLeft);
            Vector2.Transform(ref buttomRight, ref transform, out buttomRight);

            //Grab the most extreme corners
            Vector2 min = Vector2.Min(Vector2.Min(topLeft, topRight),
                                      Vector2.Min(buttomLeft, buttomRight));

            // Min and max are taken per component across the four transformed corners. Results are
            // truncated to int, so sizes can come out up to a pixel short.
            Vector2 max = Vector2.Max(Vector2.Max(topLeft, topRight),
                                      Vector2.Max(buttomLeft, buttomRight));
            //Create a new rectangle from these points

            return new Rectangle((int)min.X, (int)min.Y,
                                 (int)(max.X - min.X), (int)(max.Y - min.Y));
        }
    }
}
