using System.Collections.Generic;
using UnityEngine;

namespace GVR.Entity
{
    /// <summary>
    /// Outlines the object while the pointer is on it, by adding an outline material to its
    /// renderer's materials.
    /// </summary>
    public class TargetableProperty : InteractableProperty
    {
        [Tooltip("The outline material; the player's OutlineFX material when unset.")]
        public Material outlineMaterial;

        private Material[] plainMaterials;

        public override bool OnRemotePointEnter()
        {
            base.OnRemotePointEnter();
            ApplyOutline(true);
            return true;
        }

        public override bool OnRemotePointExit()
        {
            base.OnRemotePointExit();
            ApplyOutline(false);
            return true;
        }

        /// <summary>
        /// Adds the outline once, or puts the materials back as they were; repeated calls change
        /// nothing. Without a renderer or a material it does nothing.
        /// </summary>
        public void ApplyOutline(bool outline)
        {
            Renderer objectRenderer = GetComponent<Renderer>();
            if (!objectRenderer)
            {
                return;
            }
            if (!outline)
            {
                if (plainMaterials != null)
                {
                    objectRenderer.materials = plainMaterials;
                    plainMaterials = null;
                }
                return;
            }

            if (!outlineMaterial)
            {
                OutlineFX outlineFX = FindObjectOfType<OutlineFX>();
                outlineMaterial = outlineFX ? outlineFX.outlineMaterial : null;
            }
            if (plainMaterials == null && outlineMaterial)
            {
                plainMaterials = objectRenderer.materials;
                List<Material> materials = new List<Material>(plainMaterials);
                materials.Add(outlineMaterial);
                objectRenderer.materials = materials.ToArray();
            }
        }
    }
}
