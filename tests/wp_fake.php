<?php
// Test helper: a minimal fake of the WordPress functions that core/plb.core.php calls, for core_test.php.
$wp_hooks = array();
$wp_pages = array();
$wp_options = array();

function add_action($hook, $callback) { $GLOBALS['wp_hooks'][$hook][] = $callback; }
function add_filter($hook, $callback) { add_action($hook, $callback); }
function do_action($hook)
{
    foreach ($GLOBALS['wp_hooks'][$hook] as $callback) { call_user_func($callback); }
}
function apply_filters($hook, $value)
{
    foreach ($GLOBALS['wp_hooks'][$hook] as $callback) { $value = call_user_func($callback, $value); }
    return $value;
}
function add_options_page($page_title, $menu_title, $capability, $slug, $callback) { $GLOBALS['wp_pages'][$slug] = $callback; }
function register_setting($group, $name) {}
function settings_fields($group) { echo '<input type="hidden" name="option_page" value="' . esc_attr($group) . '">'; }
function submit_button() { echo '<input type="submit" value="Save Changes">'; }
function get_option($name, $default = false) { return isset($GLOBALS['wp_options'][$name]) ? $GLOBALS['wp_options'][$name] : $default; }
function esc_html($text) { return htmlspecialchars($text, ENT_QUOTES); }
function esc_attr($text) { return esc_html($text); }
function esc_textarea($text) { return esc_html($text); }
function esc_url($url) { return esc_html($url); }
