// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.InputAnimation: recorded hand joint keyframes, saved as text lines
// "time hand joint px py pz rx ry rz rw" (this stand-in's own format).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public class InputAnimation
    {
        public const string Extension = "bin";

        public struct Frame
        {
            public float Time;
            public Handedness Hand;
            public Dictionary<TrackedHandJoint, MixedRealityPose> Joints;
        }

        public List<Frame> Frames { get; } = new List<Frame>();

        public float Duration => Frames.Count > 0 ? Frames[Frames.Count - 1].Time : 0f;

        public void AddFrame(float time, Handedness hand, IDictionary<TrackedHandJoint, MixedRealityPose> joints)
        {
            Frames.Add(new Frame { Time = time, Hand = hand, Joints = new Dictionary<TrackedHandJoint, MixedRealityPose>(joints) });
        }

        public void CutoffBeforeTime(float time)
        {
            Frames.RemoveAll(f => f.Time < time);
        }

        public void Clear() => Frames.Clear();

        public void ToStream(Stream stream)
        {
            // Writes one text line per joint of each frame, in the format named above; MRTK's own
            // InputAnimation writes a binary stream instead, so files from one are not read by the
            // other.
            using var writer = new StreamWriter(stream, System.Text.Encoding.UTF8, 4096, leaveOpen: true);
            foreach (Frame frame in Frames)
            {
                foreach (var joint in frame.Joints)
                {
                    Vector3 p = joint.Value.Position;
                    Quaternion r = joint.Value.Rotation;
                    writer.WriteLine(string.Join(" ",
                        frame.Time.ToString("R", CultureInfo.InvariantCulture), (int)frame.Hand, (int)joint.Key,
                        F(p.x), F(p.y), F(p.z), F(r.x), F(r.y), F(r.z), F(r.w)));
                }
            }
        }

        public static InputAnimation FromStream(Stream stream)
        {
            var animation = new InputAnimation();
            using var reader = new StreamReader(stream);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length != 10)
                {
                    throw new FormatException("Not an input animation line: " + line);
                }

                float time = P(parts[0]);
                var hand = (Handedness)int.Parse(parts[1], CultureInfo.InvariantCulture);
                var joint = (TrackedHandJoint)int.Parse(parts[2], CultureInfo.InvariantCulture);
                var pose = new MixedRealityPose(new Vector3(P(parts[3]), P(parts[4]), P(parts[5])), new Quaternion(P(parts[6]), P(parts[7]), P(parts[8]), P(parts[9])));
                int last = animation.Frames.Count - 1;
                if (last >= 0 && animation.Frames[last].Time == time && animation.Frames[last].Hand == hand)
                {
                    animation.Frames[last].Joints[joint] = pose;
                }
                else
                {
                    animation.Frames.Add(new Frame { Time = time, Hand = hand, Joints = new Dictionary<TrackedHandJoint, MixedRealityPose> { [joint] = pose } });
                }
            }

            return animation;
        }

        private static string F(float v) => v.ToString("R", CultureInfo.InvariantCulture);

        private static float P(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    }
}
