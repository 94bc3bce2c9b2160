/*
 * Holds a fixed sequence of frames plus a frame delay, and compares two instances by value.
 * Equality needs the same delay, the same frame count and the very same frame objects in order.
 * GetHashCode uses only fields that Equals also checks. The == and != operators route through
 * Equals and handle null operands.
 */
using System;
using System.Collections.Generic;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    class AnimationData<T> : IEquatable<AnimationData<T>> where T : class
    {
        private readonly T[] mFrames;
        private readonly int mFrameDelay;

        public AnimationData(T singleFrame)
        {
            // This constructor leaves mFrameDelay at 0, so it equals a one-frame list built with
            // delay 0 and the same object.
            mFrames = new T[] { singleFrame };
        }

        public AnimationData(IList<T> frames, int frameDelay)
        {
            // The frames are copied into a private array, so later changes to the caller's list do
            // not change this animation.
            mFrames = new T[frames.Count];
            for (int i = 0; i < mFrames.Length; i++)
                mFrames[i] = frames[i];
            mFrameDelay = frameDelay;
        }

        public int FrameDelay { get { return mFrameDelay; } }

        public int FrameCount { get { return mFrames.Length; } }

        public T GetFrame(int index)
        {
            return mFrames[index];
        }

        public override int GetHashCode()
        {
            // Equal instances always share delay and count, so they hash alike; for example, delay
            // 5 with 3 frames gives 5 ^ 3 = 6.
            return mFrameDelay ^ mFrames.Length;
        }

        public override bool Equals(object obj)
        {
            AnimationData<T> other = obj as AnimationData<T>;
            return other != null && Equals(other);
        }

        public bool Equals(AnimationData<T> other)
        {
            if ((object)other == null)
                return false;

            if (other.mFrameDelay != mFrameDelay)
                return false;

            if (other.mFrames.Length != mFrames.Length)
                return false;

            // T is constrained only to class, so != here compares references: distinct frame
            // objects with equal contents make the animations unequal.
            for (int i = 0; i < mFrames.Length; i++)
                if (mFrames[i] != other.mFrames[i])
                    return false;

            return true;
        }

        public static bool operator ==(AnimationData<T> x, AnimationData<T> y)
        {
            // The cast to object stops the null check from calling this operator again.
            if ((object)x == null)
                return ((object)y == null);

            return x.Equals(y);
        }

        public static bool operator !=(AnimationData<T> x, AnimationData<T> y)
        {
            return !(x == y);
        }
    }
}
