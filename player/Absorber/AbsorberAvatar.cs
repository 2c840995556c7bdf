using System;
using _Absorber.App.Follow;
using _Absorber.Infrastructure.AddressableLoader;
using _Absorber.Infrastructure.Network.Avatar.Abstract;
using _Absorber.Infrastructure.Network.Avatar.Impl;
using _Absorber.Infrastructure.Visual;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Absorber.Player
{
    /// <summary>
    /// The player prefab's avatar (001, its art is not in the repo): the networked avatar with its head, hands and pointer
    /// line, whose visual (a blank placeholder rig) loads from the content, and the user's view camera (006's follow),
    /// registered under the client that owns the player object, which renders only while another user follows it.
    /// </summary>
    public static class AbsorberAvatar
    {
        public static readonly Guid AvatarVisual = new("8d2b6e1f-3c4a-4f75-a9d0-6e1c7b3f2a58");

        public static void AddToPlayer(GameObject player)
        {
            var avatar = player.AddComponent<AbsorberAvatarBase>();
            var head = AbsorberScenes.Child(player, "Head").AddComponent<AbsorberAvatarHead>();
            AbsorberScenes.Set(head, "headRoot", head.transform);
            AbsorberScenes.Set(avatar, "avatarHead", head);
            foreach (var side in new[] { IAbsorberAvatarHand.HandType.Left, IAbsorberAvatarHand.HandType.Right })
            {
                var hand = AbsorberScenes.Child(player, side + "Hand").AddComponent<AbsorberAvatarRiggedHand>();
                AbsorberScenes.Set(hand, "handType", side);
                foreach (var joint in new[] { "wrist", "palm", "thumbRoot", "indexRoot", "middleRoot", "ringRoot", "pinkyRoot" })
                {
                    var bone = AbsorberScenes.Child(hand.gameObject, joint);
                    AbsorberScenes.Set(hand, joint, bone.transform);
                    // A finger is a chain of three joints, its intermediate and distal ones each the first child of the last.
                    if (joint.EndsWith("Root")) AbsorberScenes.Child(AbsorberScenes.Child(bone, "Intermediate"), "Distal");
                }
                AbsorberScenes.Set(hand, "handRenderer", hand.gameObject.AddComponent<MeshRenderer>());
                AbsorberScenes.Set(avatar, side == IAbsorberAvatarHand.HandType.Left ? "avatarLeftHand" : "avatarRightHand", hand);
            }
            AbsorberScenes.Set(avatar, "avatarContentLoader", AbsorberScenes.Child(player, "AvatarContent").AddComponent<AddressableContentLoader>());
            AbsorberScenes.Set(avatar, "defaultAvatarReference", new AssetReference(AvatarVisual.ToString("N")));
            AbsorberScenes.Set(avatar, "uiClientAvatarReference", new AssetReference(AvatarVisual.ToString("N")));
            var line = AbsorberScenes.Child(player, "PointerLine");
            line.AddComponent<Camera>();
            line.AddComponent<MeshRenderer>();
            AbsorberScenes.Set(avatar, "_indicatorLine", line.AddComponent<DepthMeasuringLine>());
            AbsorberScenes.Set(avatar, "_indicatorOrigin", AbsorberScenes.Child(player, "PointerOrigin").transform);
            AbsorberScenes.Set(avatar, "_indicatorTarget", AbsorberScenes.Child(player, "PointerTarget").transform);

            var camera = AbsorberScenes.Child(player, "ViewCamera").AddComponent<Camera>();
            camera.enabled = false;
            var view = player.AddComponent<UserViewHandler>();
            AbsorberScenes.Set(view, "userViewCamera", camera);
            AbsorberScenes.Set(view, "networkObject", avatar);
        }

        /// <summary>The avatar's visual in the content: a blank placeholder rig with the avatar's IK control.</summary>
        public static void Register()
        {
            var visual = Engine.CreatePrefab("AvatarVisual");
            visual.AddComponent<AbsorberAvatarIKControlBase>();
            AbsorberScenes.Child(visual, "Body").AddComponent<MeshRenderer>();
            Addressables.RegisterAsset("Avatars/AvatarVisual", visual, AvatarVisual.ToString("N"));
            Addressables.AddToBundle(AbsorberContent.ToolboxBundle, "Avatars/AvatarVisual");
        }
    }
}
