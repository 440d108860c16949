/*
 * Points the main camera at a target through Cinemachine, finding every Cinemachine type by
 * reflection so no compile-time reference to those types is used. BindCamera makes the Unity
 * camera orthographic, resolves the brain and virtual-camera types by name, and ensures the brain
 * sits on the camera and the virtual camera sits on a rig object of a fixed name. It then places
 * the rig and writes Follow, LookAt, Priority and lens settings through TrySetMember and
 * TrySetLensOrthographic. Those helpers swallow reflection failures, so a missing member simply
 * stays unset. DisableRigIfAny finds the same rig by its shared name and deactivates it.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace CapybaraServicePrototype
{
    public static class CSCinemachineSupport
    {
        /// <summary>
        /// Shared by BindCamera and DisableRigIfAny to locate the single rig object, so both must
        /// keep using this constant.
        /// </summary>
        private const string RigName = "CM_Capybara_Service_Camera";

        public static bool BindCamera(Camera mainCamera, Transform target, Vector3 offset, float orthographicSize)
        {
            if (mainCamera == null)
            {
                return false;
            }

            // This is set before the Cinemachine lookup, so the camera stays orthographic even
            // when the method later returns false; sizes below 1 are raised to 1, e.g. 0.5 becomes
            // 1.
            mainCamera.orthographic = true;
            mainCamera.orthographicSize = Mathf.Max(1f, orthographicSize);

            // Each lookup tries the Unity.Cinemachine name first and the older Cinemachine name
            // second; if either type resolves to null, binding gives up with false.
            Type brainType = FindType("Unity.Cinemachine.CinemachineBrain, Unity.Cinemachine", "Cinemachine.CinemachineBrain, Cinemachine");
            Type cameraType = FindType("Unity.Cinemachine.CinemachineCamera, Unity.Cinemachine", "Cinemachine.CinemachineVirtualCamera, Cinemachine");
            if (brainType == null || cameraType == null)
            {
                return false;
            }

            if (mainCamera.GetComponent(brainType) == null)
            {
                mainCamera.gameObject.AddComponent(brainType);
            }

            GameObject rigObject = GameObject.Find(RigName);
            if (rigObject == null)
            {
                rigObject = new GameObject(RigName);
            }

            rigObject.SetActive(true);

            Component cinemachineCamera = rigObject.GetComponent(cameraType);
            if (cinemachineCamera == null)
            {
                cinemachineCamera = rigObject.AddComponent(cameraType);
            }

            // With a target the rig sits at its position plus offset, e.g. (2,0,3) plus (5,8,-8)
            // gives (7,8,-5); without one it falls back to a fixed point.
            Vector3 position = target != null ? target.position + offset : new Vector3(7f, 8.5f, -8f);
            rigObject.transform.position = position;
            rigObject.transform.rotation = Quaternion.Euler(52f, -38f, 0f);

            TrySetMember(cinemachineCamera, "Follow", target);
            TrySetMember(cinemachineCamera, "LookAt", target);
            // Priority is passed as a boxed int; if the member has another type the setter throws,
            // the error is swallowed and the value is left as it was.
            TrySetMember(cinemachineCamera, "Priority", 20);
            TrySetLensOrthographic(cinemachineCamera, orthographicSize);

            return true;
        }

        public static void DisableRigIfAny()
        {
            GameObject rigObject = GameObject.Find(RigName);
            if (rigObject != null)
            {
                rigObject.SetActive(false);
            }
        }

        /// <summary>
        /// Returns the first candidate that Type.GetType resolves, or null when none load; names
        /// need assembly qualification for types outside the calling assembly.
        /// </summary>
        private static Type FindType(params string[] names)
        {
            for (int i = 0; i < names.Length; i++)
            {
                Type type = Type.GetType(names[i]);
                if (type != null)
                {
                    return type;
                }
            }

            return null;
        }

        /// <summary>
        /// Tries a writable property of that name first and falls back to a field of the same name
        /// when the property is absent, read-only or its setter throws; failures at both steps are
        /// ignored.
        /// </summary>
        private static void TrySetMember(Component component, string name, object value)
        {
            if (component == null)
            {
                return;
            }

            Type type = component.GetType();
            PropertyInfo property = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (property != null && property.CanWrite)
            {
                try
                {
                    property.SetValue(component, value, null);
                    return;
                }
                catch
                {
                }
            }

            FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field != null)
            {
                try
                {
                    field.SetValue(component, value);
                }
                catch
                {
                }
            }
        }

        private static void TrySetLensOrthographic(Component component, float orthographicSize)
        {
            if (component == null)
            {
                return;
            }

            PropertyInfo lensProperty = component.GetType().GetProperty("Lens", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (lensProperty == null || !lensProperty.CanRead || !lensProperty.CanWrite)
            {
                return;
            }

            try
            {
                // If Lens is a value type this is a boxed copy, so the field writes below change
                // only that copy until it is written back at the end.
                object lens = lensProperty.GetValue(component, null);
                if (lens == null)
                {
                    return;
                }

                Type lensType = lens.GetType();
                FieldInfo orthoField = lensType.GetField("OrthographicSize", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (orthoField != null)
                {
                    orthoField.SetValue(lens, orthographicSize);
                }

                FieldInfo modeField = lensType.GetField("ModeOverride", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (modeField != null && modeField.FieldType.IsEnum)
                {
                    // Enum.Parse throws when the enum lacks an Orthographic member; the catch then
                    // skips the write-back, so the size change above is lost as well.
                    object mode = Enum.Parse(modeField.FieldType, "Orthographic");
                    modeField.SetValue(lens, mode);
                }

                lensProperty.SetValue(component, lens, null);
            }
            catch
            {
            }
        }
    }
}
